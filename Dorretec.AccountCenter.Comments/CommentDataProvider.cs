/*
 * Declares CommentDataProvider, an abstract class with no members of its own.
 */
namespace Dorretec.AccountCenter.Comments
{
    public abstract class CommentDataProvider
    {
    }
}
