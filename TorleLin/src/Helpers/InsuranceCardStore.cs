/*
 * Caches the user's ID card list in the user-account cache under IDCardData. It works through an
 * ICacheProvider that is either injected or, with the parameterless constructor, newly created.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;

using TorleLin.Contracts.MyAccount;
using TorleLin.Data.MyAccount;

namespace TorleLin.Helpers
{
    public class InsuranceCardStore : IInsuranceCardStore
    {
        readonly ICacheProvider _cacheProvider;
        const CacheKeyType CacheKey = CacheKeyType.IDCardData;

        public InsuranceCardStore() : this(new CacheProvider())
        {

        }

        public InsuranceCardStore(ICacheProvider cacheProvider)
        {
            _cacheProvider = cacheProvider;
        }

        public async Task InsertInsuranceCards(List<IdCardData> idCards)
        {
            // A null list clears the cached entry instead of storing null; an empty list is stored
            // as is.
            if(idCards != null)
            {
                await _cacheProvider.InsertUserAccountObject(CacheKey, idCards);
            }
            else
            {
                await ClearInsuranceCards();
            }

        }

        public async Task<List<IdCardData>> GetInsuranceCards()
        {
            return await _cacheProvider.GetUserAccountObject<List<IdCardData>>(CacheKey);
        }

        public async Task ClearInsuranceCards()
        {
            await _cacheProvider.ClearUserAccountCache(CacheKey);
        }

        public async Task<bool> HasStoredInsuranceCards()
        {
            var idCards = await this.GetInsuranceCards();

            // A cached empty list counts as no cards, the same as nothing cached.
            return idCards != null && idCards.Any();
        }
    }
}
