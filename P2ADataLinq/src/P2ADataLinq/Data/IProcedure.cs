/*
 * Contract exposing a procedure's owner type and identifier read-only, with a settable name.
 */
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.Data
{
    public interface IProcedure
    {
        ProcedureType OwnerType { get; }
        string Identifier { get; }
        string Name { get; set; }
    }
}
