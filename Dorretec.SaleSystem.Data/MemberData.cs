/*
 * MemberData adds no members; MemberMasterProvider.CreateInstance returns one, as LibraryTests
 * checks.
 */
using Dorretec.SaleSystem.Member;

namespace Dorretec.SaleSystem.Data
{
    public class MemberData : MemberMasterProvider
    {
    }
}
