using Rallato.Shared.Nondb;

namespace Rallato.Common
{
    public enum EBusinessRuleRegion
    {
        UnitedStates = 0,
        Canada = 1,
        DutchBelgian = 2,
    }

    public static class BussinessRegionGetter
    {
        /// <summary>
        /// The region the practice is set to (General\BusinessRuleRegion); UnitedStates when unset.
        /// </summary>
        public static EBusinessRuleRegion BusinessRuleRegion
        {
            get { return (EBusinessRuleRegion)RegFuncs.GetAppSettingsInt("General", "BusinessRuleRegion", (uint)EBusinessRuleRegion.UnitedStates); }
        }
    }
}
