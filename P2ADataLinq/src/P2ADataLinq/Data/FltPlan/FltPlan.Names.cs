using System.Collections.Generic;
using System.Linq;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.Data.FltPlan
{
    /// <summary>FltPlan: the names along the plan that the recognizer's user-names grammar hears (ATCListener.AddUserNames).</summary>
    public partial class FltPlan
    {
        /// <summary>Names of the route's waypoints and of the airports and controllers within widthNM of them.</summary>
        public List<string> GetNamesAlongPath(int widthNM) =>
            DisplayRoute.Where(w => w.Position != null)
                .SelectMany(w => DataMgr.GetNamesInRadius(w.Position, widthNM).Concat(new[] { w.Name }))
                .Where(n => !string.IsNullOrWhiteSpace(n)).Distinct().ToList();

        /// <summary>Names of the waypoints of the plan's SID, STAR, approach and their transitions.</summary>
        public List<string> GetProcedureFixNames() =>
            DisplayRoute.Where(w => new[] { WptOwnerType.SID, WptOwnerType.SID_Trans, WptOwnerType.SIDEnrouteTransition, WptOwnerType.STAR,
                    WptOwnerType.STAR_Trans, WptOwnerType.STAREnrouteTransition, WptOwnerType.APPR, WptOwnerType.ApprTransition }.Contains(w.OwnerType))
                .Select(w => w.Name).Where(n => !string.IsNullOrWhiteSpace(n)).Distinct().ToList();
    }
}
