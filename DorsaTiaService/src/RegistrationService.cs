/*
 * Keeps a local store of event registrations in step with a remote registration service. The two
 * refresh methods probe the host with IsConnected, post filters to one endpoint and write the
 * returned list into the local repository. GetAll and SaveRegistration touch only that local
 * table, and SyncRegistration pushes changed check-ins back as JSON. Each method builds its own
 * Repository over the shared DBContext, and server errors surface as exceptions to the caller.
 */
using MobileFramework.DataAccess;
using RestSharp.Portable;
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using DorsaTia.Model;
using DorsaTia.Service.Contract;
using RestSharp.Portable.Serializers;
using System.Threading;
using System.Collections.Generic;

namespace DorsaTia.Service
{

    public class RegistrationService : ServiceBase
    {
        /// <summary>
        /// Both refresh methods post to this endpoint and differ only in the filter parameters they
        /// send.
        /// </summary>
        private const string GETALL_URI = "https://mobile.registrations.example/geteventregistrations.php";
        public RegistrationService(DataAccessContext dbContext, string appVersion, string authorizationToken) : base(dbContext, appVersion, authorizationToken)
        { }

        /// <summary>
        /// Reads only the local table, so it returns whatever the last refresh stored for this
        /// event.
        /// </summary>
        public async Task<List<EventRegistrationModel>> GetAll(int eventId, string token)
        {
            var registrationRepository = new Repository<EventRegistrationModel>(DBContext);
            var res = await registrationRepository.GetWithChildren(x => x.event_id == eventId);

            // Copies participation into SecondaryParticipation on every loaded record; this change
            // stays in memory and is not written back here.
            foreach (var x in res)
                x.SecondaryParticipation = x.participation;

            return res;
        }

        public async Task<bool> RefreshLocalTable(
            int eventId,
            string token,
            DateTime? lastSync,
            CancellationToken ct,
            int pageNumber = 1,
            int? itemsForPage = null)
        {
            try
            {
                // If the probe fails, the method returns false and leaves the local table
                // untouched, so false means offline, not an empty result.
                if (await IsConnected("http://www.registrations.example"))
                {
                    var restService = new RestCommunicationService(GETALL_URI);
                    var parameters = new List<Parameter>() {
                        new Parameter() {Name ="eventid", Value = eventId, Type = ParameterType.GetOrPost},
                        new Parameter() {Name ="token", Value = token, Type = ParameterType.GetOrPost },
                        new Parameter() {Name ="page", Value = pageNumber, Type = ParameterType.GetOrPost }
                    };
                    // Without lastSync no "after" filter is sent and the requested page is fetched
                    // in full; with it the request is limited by that time.
                    if (lastSync.HasValue)
                        parameters.Add(new Parameter() { Name = "after", Value = lastSync, Type = ParameterType.GetOrPost });

                    // The 20 second timeout is given only here;
                    // RefreshSingleRegistrationLocalTable passes no timeout argument.
                    var result = await restService.Post<List<EventRegistrationModel>>(parameters, GetHeaders(), new TimeSpan(0, 0, 20));
                    // A server-side error becomes a plain Exception carrying the server's message,
                    // which the catch below rethrows unchanged.
                    if (result.Error != null)
                    {
                        throw new Exception(result.Error.message);
                    }
                    var registrationRepository = new Repository<EventRegistrationModel>(DBContext);
                    // The downloaded records are written together with their child objects in a
                    // single call.
                    await registrationRepository.InsertOrReplaceAllWithChildren(result.Result);

                    return true;
                }
                return false;

            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task<bool> RefreshSingleRegistrationLocalTable(int eventId, string token, int registrationId, DateTime? lastSync = null)
        {
            try
            {
                if (await IsConnected("http://www.registrations.example"))
                {
                    var restService = new RestCommunicationService(GETALL_URI);
                    var parameters = new List<Parameter>() {
                        new Parameter() {Name ="eventid", Value = eventId, Type = ParameterType.GetOrPost},
                        new Parameter() {Name ="token", Value = token, Type = ParameterType.GetOrPost },
                        new Parameter() {Name ="registration_id", Value = registrationId, Type = ParameterType.GetOrPost }
                    };
                    if (lastSync.HasValue)
                        parameters.Add(new Parameter() { Name = "after", Value = lastSync, Type = ParameterType.GetOrPost });

                    var result = await restService.Post<List<EventRegistrationModel>>(parameters, GetHeaders());
                    if (result.Error != null)
                    {
                        throw new Exception(result.Error.message);
                    }
                    var registrationRepository = new Repository<EventRegistrationModel>(DBContext);
                    await registrationRepository.InsertOrReplaceAllWithChildren(result.Result);

                    return true;
                }
                return false;

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Updates only the local row and its children, and nothing is sent to the server here.
        /// Returns true on success; otherwise the exception propagates.
        /// </summary>
        public async Task<bool> SaveRegistration(EventRegistrationModel eventRegistrationModel)
        {
            try
            {
                var registrationRepository = new Repository<EventRegistrationModel>(DBContext);
                await registrationRepository.UpdateWithChildren(eventRegistrationModel);
                return true;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task SyncRegistration(List<ChangedRegistrationCheckinModel> registrationList)
        {
            try
            {
                // When offline it returns without sending or signalling anything, so callers
                // cannot tell a skipped sync from a completed one.
                if (await IsConnected("http://www.registrations.example"))
                {
                    var restService = new RestCommunicationService("https://mobile.registrations.example/post.php");
                    var serializer = new JsonSerializer();
                    // The whole list becomes one JSON string, sent as the "data" query parameter
                    // alongside action=registration.
                    var body = serializer.Serialize(registrationList);
                    var parameters = new List<Parameter>
                    {
                        new Parameter { Name = "action", Value = "registration", Type = ParameterType.QueryString },
                        new Parameter { Name = "data", Value = body, Type = ParameterType.QueryString, ContentType = "application/json" }
                    };
                    var result = await restService.Post<PostResult>(parameters, GetHeaders());
                    // Only the Error field of the reply is checked; any other content of the
                    // PostResult is ignored.
                    if (result.Error != null)
                    {
                        throw new Exception(result.Error.message);
                    }
                }
                
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
