/*
 * Keeps a local copy of events and their details, and refreshes that copy from a remote service.
 * Get and GetAll read only the local repository, so they return no new data until
 * RefreshLocalTable or RefreshEventDetailLocalTable has stored what the server sent. Each refresh
 * first checks connectivity and returns false when offline. Otherwise it posts its id and token as
 * query-string parameters with the base headers, throws if the server reports an error, and else
 * saves the result with its children and returns true.
 */
using DorsaTia.Model;
using DorsaTia.Service.Contract;
using DorsaTia.Service.CustomException;
using MobileFramework.DataAccess;
using RestSharp.Portable;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace DorsaTia.Service
{
    public class EventService : ServiceBase
    {

        /// <summary>
        /// The response from this endpoint is read as a list of events for one account.
        /// </summary>
        private const string GETALL_URI = "https://mobile.appserver.example/getevents.php";
        /// <summary>
        /// The response from this endpoint is read as a single event detail.
        /// </summary>
        private const string GET_DETAIL_URI = "https://mobile.appserver.example/geteventdetails.php";

        public EventService(DataAccessContext dbContext, string appVersion, string authorizationToken) : base(dbContext, appVersion, authorizationToken) { }

        public async Task<EventDetailModel> Get (int eventId, string token)
        {
            var repo = new Repository<EventDetailModel>(DBContext);

            // Loads the detail and its related children from the local store by eventId.
            return await repo.FindWithChildren(eventId);
        }

        public async Task<List<EventModel>> GetAll(int account, string token)
        {
            var repo = new Repository<EventModel>(DBContext);

            return await repo.GetWithChildren(x => x.account_id == account);
        }

        public async Task<bool> RefreshLocalTable(int account, string token)
        {
            try
            {
                // When offline, the method returns false instead of throwing, and the local table
                // stays as it was.
                if (await IsConnected("http://www.appserver.example"))
                {
                    var request = new RestCommunicationService(GETALL_URI);
                    var parameters = new List<Parameter>
                    {
                        new Parameter() {Name = "account", Value = account, Type = ParameterType.QueryString},
                        new Parameter() { Name = "token", Value = token, Type = ParameterType.QueryString}
                    };
                    var result = await request.Post<List<EventModel>>(parameters, GetHeaders());
                    // A server-reported error becomes a RestCommunicationException carrying the
                    // server's message, so nothing is written locally.
                    if (result.Error != null)
                        throw new RestCommunicationException(result.Error.message);

                    var repo = new Repository<EventModel>(DBContext);
                    // Stores every returned event and its children, replacing rows whose keys
                    // match.
                    await repo.InsertOrReplaceAllWithChildren(result.Result);

                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                // Rethrowing with a bare throw keeps the original stack trace.
                throw;
            }
        }

        public async Task<bool> RefreshEventDetailLocalTable(int eventid, string token)
        {
            try
            {
                if (await IsConnected("http://www.appserver.example"))
                {
                    var request = new RestCommunicationService(GET_DETAIL_URI);
                    var parameters = new List<Parameter>
                    {
                        new Parameter() {Name = "eventid", Value = eventid, Type = ParameterType.QueryString},
                        new Parameter() { Name = "token", Value = token, Type = ParameterType.QueryString}
                    };
                    var result = await request.Post<EventDetailModel>(parameters, GetHeaders());
                    // Unlike the list refresh, this error is raised as a plain Exception, so a
                    // caller that catches only RestCommunicationException will not catch it.
                    if (result.Error != null)
                        throw new Exception(result.Error.message);

                    var repo = new Repository<EventDetailModel>(DBContext);
                    await repo.InsertOrReplaceWithChildren(result.Result);

                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
