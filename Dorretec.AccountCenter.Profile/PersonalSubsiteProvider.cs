/*
 * Keeps one shared subsite profile provider from the distribution data assembly, built once when
 * the class is first used.
 */
using Dorretec.Core;

namespace Dorretec.AccountCenter.Profile
{
    public abstract class PersonalSubsiteProvider : PersonalProvider
    {
        private static readonly PersonalSubsiteProvider _defaultInstance;


        static PersonalSubsiteProvider()
        {
            _defaultInstance = DataProviders.CreateInstance("Dorretec.AccountCenter.DistributionData.ProfileData,Dorretec.AccountCenter.DistributionData") as PersonalSubsiteProvider;
        }
        public static PersonalSubsiteProvider CreateInstance()
        {
            // This is the same object on every call, or null if the created object was not a
            // PersonalSubsiteProvider, because of the as cast.
            return _defaultInstance;
        }

        protected PersonalSubsiteProvider() { }
    }
}
