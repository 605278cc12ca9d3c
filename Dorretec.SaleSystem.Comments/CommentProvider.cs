/*
 * Declares CommentProvider, an abstract class with no members of its own.
 */
namespace Dorretec.SaleSystem.Comments
{
    public abstract class CommentProvider
    {
    }
}
