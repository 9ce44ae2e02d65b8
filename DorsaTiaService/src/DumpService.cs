/*
 * Sends an exception report for a login to a fixed dump endpoint, building a new REST client on
 * each call and posting the login and the exception text as get-or-post parameters.
 */
using RestSharp.Portable;
using System;
using System.Collections.Generic;

namespace DorsaTia.Service
{
    public class DumpService : ServiceBase
    {
        const string DUMP_URI = "http://mobile.app-backend.example/dump.php";
        

        public DumpService() : base(null, string.Empty, string.Empty) 
        { 
        
        }


        /// <summary>
        /// Returns true once Post2 returns; a null data throws on ToString before anything is sent,
        /// and any failure reaches the caller because the catch only rethrows.
        /// </summary>
        public bool Log(string login, Exception data)
        {
            try
            {
                var dumpservice = new RestCommunicationService(DUMP_URI);
                var parameters = new List<Parameter>
                    {
                        new Parameter { Name = "login", Value = login, Type = ParameterType.GetOrPost },
                        new Parameter { Name = "data", Value = data.ToString(), Type = ParameterType.GetOrPost}
                    };
                dumpservice.Post2(parameters, null);

                return true;

            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
