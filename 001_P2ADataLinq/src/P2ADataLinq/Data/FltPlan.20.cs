namespace P2ADataLinq.Data
{
    public partial class FltPlan : NotifyPropertyChangedBase
    {
    }
}
