/*
 * Declares TradeProvider, an abstract class with no members of its own.
 */
namespace Dorretec.AccountCenter.Business
{
    public abstract class TradeProvider
    {
    }
}
