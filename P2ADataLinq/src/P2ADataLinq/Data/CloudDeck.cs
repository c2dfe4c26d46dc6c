/*
 * Holds one cloud layer's base height in feet and its sky coverage.
 */
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.Data
{
  public class CloudDeck
  {
    public int BaseInFeet { get; set; }

    public SkyCondition CloudCoverage { get; set; }
  }
}
