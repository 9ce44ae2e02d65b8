using RestSharp.Portable;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MobileFramework.DataAccess;
using Plugin.Connectivity.Abstractions;
using DorsaTia.Service.Contract;
using DorsaTia.Service.CustomException;
using DorsaTia.Model;

#if __ANDROID__

#elif __IOS__

#elif WINDOWS_PHONE || WINDOWS_UWP
using DorsaTia.UniversalWinPhone;
#endif

namespace DorsaTia.Service
{
    public class AuthService : ServiceBase
    {
        private const string AUTH_URI = "https://mobile.sample-backend.example/auth.php";

        public AuthService(DataAccessContext dbContext, string appVersion, string authorizationToken) : base(dbContext, appVersion, authorizationToken) { }

        public async Task<AuthModel> Auth()
        {
            if (await IsConnected("http://www.sample-backend.example"))
            {
                RestCommunicationService restService = new RestCommunicationService(AUTH_URI);
                List<Parameter> lstParam = new List<Parameter>();

                ContractResult<AuthModel> result = await restService.Post<AuthModel>(lstParam, GetHeaders());

                if (result.Error != null)
                    throw new RestCommunicationException(result.Error.message);

                return result.Result;
            }

            return null;
        }
    }
}
