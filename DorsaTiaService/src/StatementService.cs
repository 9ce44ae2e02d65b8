/*
 * Keeps a local copy of an event's statement. RefreshStatementLocalTable downloads details and
 * summary from the backend and writes them into local tables. GetAllDetail and GetAllSummary read
 * those tables back, filtered by event id, so they only return what an earlier refresh stored.
 */
using MobileFramework.DataAccess;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using RestSharp.Portable;
using DorsaTia.Service.Contract;
using DorsaTia.Model;

namespace DorsaTia.Service
{
    public class StatementService : ServiceBase
    {
        const string GETALL_URI = "https://mobile.app-backend.example/geteventstatement.php";

        public StatementService(DataAccessContext dbContext, string appVersion, string authorizationToken) : 
            base(dbContext, appVersion, authorizationToken)
        {
            
        }

        public async Task<List<EventStatementDetailModel>> GetAllDetail(int eventId, string token)
        {
            var eventstatement = new Repository<EventStatementDetailModel>(DBContext);
            return await eventstatement.GetWithChildren(x => x.event_id == eventId);
        }

        public async Task<List<EventStatementSummaryModel>> GetAllSummary(int eventId, string token)
        {
            var eventstatement = new Repository<EventStatementSummaryModel>(DBContext);
            return await eventstatement.GetWithChildren(x => x.eventi_id == eventId);
        }

        public async Task<bool> RefreshStatementLocalTable(int eventid, string token)
        {
            try
            {
                // Being offline gives false rather than an exception, so callers can tell "no
                // connection" apart from a failed request.
                if (await IsConnected("http://www.app-backend.example") == false)
                    return false;

                var serviceComunication = new RestCommunicationService(GETALL_URI);
                var parameters = new List<Parameter>
                    {
                        new Parameter { Name = "eventid", Value = eventid, Type = ParameterType.QueryString },
                        new Parameter { Name = "token", Value = token, Type = ParameterType.QueryString}
                    };
                // The event id and token travel in the query string, with the headers supplied by
                // the base class.
                var result = await serviceComunication.Post<EventStatementModel>(parameters, GetHeaders());

                if (result.Error != null)//Check if has Error in message
                {
                    // A backend-reported error becomes an exception before anything is written, so
                    // the local tables keep their previous contents.
                    throw new Exception(result.Error.message);
                }

                var details = result.Result.details;
                var summary = result.Result.summary;

                var statementdetailRepository = new Repository<EventStatementDetailModel>(DBContext);
                // Details are written before the summary, and the two writes are separate calls;
                // if the summary write throws, the new details are already stored.
                await statementdetailRepository.InsertOrReplaceAllWithChildren(details);

                var summaryRepository = new Repository<EventStatementSummaryModel>(DBContext);
                await summaryRepository.InsertOrReplaceAllWithChildren(summary);

                return true;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
