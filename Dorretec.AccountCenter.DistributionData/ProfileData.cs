/*
 * ProfileData here adds no members; PersonalSubsiteProvider.CreateInstance returns one, per
 * LibraryTests.
 */
using Dorretec.AccountCenter.Profile;

namespace Dorretec.AccountCenter.DistributionData
{
    public class ProfileData : PersonalSubsiteProvider
    {
    }
}
