/*
 * Declares an asynchronous store for a list of IdCardData, with insert, read, clear and
 * presence-check calls.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorleLin.Contracts.MyAccount;

namespace TorleLin.Helpers
{
    public interface IInsuranceCardStore
    {
        Task InsertInsuranceCards(List<IdCardData> idCards);
        Task<List<IdCardData>> GetInsuranceCards();
        Task ClearInsuranceCards();
        Task<bool> HasStoredInsuranceCards();
    }
}
