/*
 * Stores event participation history rows in the local database through the generic repository and
 * posts them to the portal server. Queries filter with a hand-built expression tree, with a
 * lambda, or with raw SQL that joins each history row to its registration activity and
 * registration to pick up a name, newest first. The save methods insert or replace one row, or a
 * whole list with its children. SyncRegistration serializes a list to JSON and posts it only when
 * the portal host is reachable. Each method creates its own repository over the DBContext held by
 * ServiceBase.
 */
using MobileFramework.DataAccess;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using DorsaTia.Model;
using RestSharp.Portable;
using RestSharp.Portable.Serializers;
using DorsaTia.Service.Contract;

namespace DorsaTia.Service
{
    public class ParticipationHistoryService : ServiceBase
    {
        public ParticipationHistoryService(DataAccessContext dbContext, string appVersion, string authorizationToken) : base(dbContext, appVersion, authorizationToken)
        { }

        public async Task<List<EventParticipationHistoryModel>> GetPendingParticipantHistory() 
        {
            var repository = new Repository<EventParticipationHistoryModel>(DBContext);

            // Builds p => !p.synchronized by hand; the string "synchronized" must match a model
            // member exactly, or Expression.Property throws at runtime.
            var p = Expression.Parameter(typeof(EventParticipationHistoryModel), "p");
            var x = Expression.Lambda<Func<EventParticipationHistoryModel, bool>>(Expression.Not(Expression.Property(p, "synchronized")), p);

            return await repository.GetWithChildren(x);
        }

        public async Task<List<EventParticipationHistoryModel>> GetParticipantHistory(EventRegistrationActivityModel activity)
        {
            var repository = new Repository<EventParticipationHistoryModel>(DBContext);

            // Keeps only unsynchronized rows whose unique_key equals the activity's uniquekey, so
            // history already synchronized for that activity is left out.
            Expression<Func<EventParticipationHistoryModel, bool>> x = p => p.unique_key == activity.uniquekey && !p.synchronized;

            return await repository.GetWithChildren(x);       
        } 


        public async Task<List<EventParticipationHistoryModel>> GetParticipantHistory()
        {
            var repository = new Repository<EventParticipationHistoryModel>(DBContext);

            // The inner joins drop history rows that have no matching activity or registration,
            // and the registration's name comes back as a column called name.
            string query = "SELECT eph.*, er.name as name FROM EventParticipationHistory eph "+ 
                           "INNER JOIN EventRegistrationActivity era ON era.uniquekey = eph.unique_key " +
                           "INNER JOIN EventRegistration er on er.id = era.registration_id " +
                           "ORDER BY eph.date_time desc";

            return await repository.Query(query);            
        }

        public async Task<bool> SaveParticipationHistory(EventParticipationHistoryModel eventParticipationHistoryModel)
        {
            try
            {
                var repository = new Repository<EventParticipationHistoryModel>(DBContext);
                await repository.InsertOrReplace(eventParticipationHistoryModel);

                return true;
            }
            catch (Exception)
            {
                // The bare throw rethrows with the original stack trace, so this method either
                // returns true or faults; it never returns false.
                throw;
            }
        }

        public async Task<bool> SaveParticipationHistory(List<EventParticipationHistoryModel> eventParticipationHistoryList)
        {
            try
            {
                var repository = new Repository<EventParticipationHistoryModel>(DBContext);
                // Unlike the single-row overload, this writes child records as well.
                await repository.InsertOrReplaceAllWithChildren(eventParticipationHistoryList);
                return true;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task<PostResult> SyncRegistration(List<EventParticipationHistoryModel> eventParticipationHistoryList)
        {
            // When the host is unreachable the method returns null rather than throwing, so
            // callers must treat null as not sent.
            var connected = await IsConnected("http://www.events-portal.example");
            if (connected)
            {
                var restService = new RestCommunicationService("https://mobile.events-portal.example/post.php");

                // The serialized list goes in the data form field as JSON, next to
                // action=registration, which tells the endpoint what kind of post it receives.
                var bytes = new JsonSerializer().Serialize(eventParticipationHistoryList);
                var parameters = new List<Parameter>();
                parameters.Add(new Parameter { Name = "action", Value = "registration", Type = ParameterType.GetOrPost });
                parameters.Add(new Parameter { Name = "data", Value = bytes, Type = ParameterType.GetOrPost, ContentType = "application/json" });

                var response = await restService.Post<PostResult>(parameters, GetHeaders());

                // An error reported by the server becomes an Exception carrying its message;
                // otherwise the parsed Result is returned.
                if (response.Error != null)
                {
                    throw new Exception(response.Error.message);
                }

                return response.Result;
            }
            else
            {
                return null;
            }
        }
    }
}
