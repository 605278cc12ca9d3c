/*
 * BusinessData adds no members; TradeMasterProvider.CreateInstance returns one, as LibraryTests
 * checks.
 */
using Dorretec.AccountCenter.Business;

namespace Dorretec.AccountCenter.Data
{
    public class BusinessData : TradeMasterProvider
    {
    }
}
