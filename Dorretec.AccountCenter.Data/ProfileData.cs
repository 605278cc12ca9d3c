/*
 * ProfileData adds no members; PersonalMasterProvider.CreateInstance returns one, as LibraryTests
 * checks.
 */
using Dorretec.AccountCenter.Profile;

namespace Dorretec.AccountCenter.Data
{
    public class ProfileData : PersonalMasterProvider
    {
    }
}
