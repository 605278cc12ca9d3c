/*
 * Declares MemberProvider, an abstract class with no members of its own.
 */
namespace Dorretec.SaleSystem.Member
{
    public abstract class MemberProvider
    {
    }
}
