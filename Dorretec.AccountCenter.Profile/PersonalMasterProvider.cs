/*
 * Keeps one shared master profile provider, built once by the static constructor and returned
 * unchanged by every CreateInstance call.
 */
using Dorretec.Core;

namespace Dorretec.AccountCenter.Profile
{
    public abstract class PersonalMasterProvider : PersonalProvider
    {
        private static readonly PersonalMasterProvider _defaultInstance;

        static PersonalMasterProvider()
        {
            // The as cast leaves the field null if the created object is not a
            // PersonalMasterProvider.
            _defaultInstance = DataProviders.CreateInstance("Dorretec.AccountCenter.Data.ProfileData,Dorretec.AccountCenter.Data") as PersonalMasterProvider;
        }
        public static PersonalMasterProvider CreateInstance()
        {
            return _defaultInstance;
        }

        protected PersonalMasterProvider() { }
    }
}
