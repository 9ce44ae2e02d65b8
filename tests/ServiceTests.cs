/*
 * Calls service classes directly, with a token that Authentication builds for the test login, and
 * stores their results in a fresh VelremexContext. The tests cover statement refresh, registration
 * sync and incremental refresh, dump logging, and how refused REST calls surface. They show which
 * calls return errors as data and which throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DorsaTia.Model;
using DorsaTia.Service;
using DorsaTia.Service.CustomException;
using DorsaTia.Service.DataAccess;
using DorsaTia.Util;
using RestSharp.Portable;
using Xunit;

namespace DorsaTia.Tests
{
    public class ServiceTests : Harness
    {
        /// <summary>
        /// Built once from the accepted password. Refusals are produced by building tokens from a
        /// wrong password.
        /// </summary>
        static readonly string Token = new Authentication().GetAccessToken("ana", "senha123");
        readonly VelremexContext _db;

        public ServiceTests()
        {
            _db = new VelremexContext();
            _db.CreateContextTables().Wait();
        }

        [Fact]
        public async Task StatementRefreshStoresSummaryAndDetails()
        {
            var service = new StatementService(_db, "1.0", Token);
            // Refresh returns true and stores four detail rows and three summary rows. Key
            // "42;1;0" sums two entries totalling 300.
            Assert.True(await service.RefreshStatementLocalTable(42, "tok-evento-42"));

            Assert.Equal(4, (await service.GetAllDetail(42, "tok-evento-42")).Count);
            var summary = (await service.GetAllSummary(42, "tok-evento-42")).OrderBy(s => s.uniquekey).ToList();
            Assert.Equal(new[] { "42;1;0", "42;1;1", "42;2;0" }, summary.Select(s => s.uniquekey));
            Assert.Equal((2, 300m, "Lançamentos Realizados"), (summary[0].count.Value, summary[0].amount.Value, summary[0].StatementType));
            Assert.Equal("Lançamentos Futuros", summary[1].StatementType);
        }

        [Fact]
        public async Task RegistrationChangesSyncAndRefreshByPageChangeTimeAndId()
        {
            var service = new RegistrationService(_db, "1.0", Token);
            var start = DateTime.Now;
            // Refreshing with change time start stores nothing, since no registration has changed
            // since then.
            Assert.True(await service.RefreshLocalTable(42, "tok-evento-42", start, CancellationToken.None));
            Assert.Empty(await service.GetAll(42, "tok-evento-42"));

            var changes = new List<ChangedRegistrationCheckinModel> { new ChangedRegistrationCheckinModel { id = 1002, participation = true } };
            var refused = new RegistrationService(_db, "1.0", new Authentication().GetAccessToken("ana", "errada"));
            // A refused token makes SyncRegistration throw a plain Exception carrying the
            // unauthorized message.
            Assert.Equal("Acesso não autorizado.", (await Assert.ThrowsAsync<Exception>(() => refused.SyncRegistration(changes))).Message);
            await service.SyncRegistration(changes);
            // The accepted change is applied by the server, and repeated refreshes since start
            // wait until it arrives. WaitFor blocks its thread and takes a synchronous condition,
            // hence Task.Run and Result.
            await Task.Run(() => WaitFor(() => service.RefreshLocalTable(42, "tok-evento-42", start, CancellationToken.None).Result
                && service.GetAll(42, "tok-evento-42").Result.Count == 1));
            var changed = (await service.GetAll(42, "tok-evento-42")).Single();
            // Registration 1002 comes back with participation and SecondaryParticipation both
            // true.
            Assert.Equal((1002, true, true), (changed.id, changed.participation.Value, changed.SecondaryParticipation.Value));

            await service.RefreshSingleRegistrationLocalTable(42, "tok-evento-42", 1001);
            // Registration 1001 was fetched on its own. With no change time and the extra argument
            // 2, the store holds only 1001 and 1002; without that argument all six registrations
            // are stored.
            await service.RefreshLocalTable(42, "tok-evento-42", null, CancellationToken.None, 2);
            Assert.Equal(new[] { 1001, 1002 }, (await service.GetAll(42, "tok-evento-42")).Select(r => r.id).OrderBy(id => id));
            await service.RefreshLocalTable(42, "tok-evento-42", null, CancellationToken.None);
            Assert.Equal(6, (await service.GetAll(42, "tok-evento-42")).Count);
        }

        [Fact]
        public void DumpWritesTheErrorToTheServerLog()
        {
            // Log returns true, and the server prints the user and exception text, which ServerLog
            // collects.
            Assert.True(new DumpService().Log("ana", new InvalidOperationException("falha no leitor")));
            WaitFor(() => ServerLog.ToString().Contains("[dump] ana: System.InvalidOperationException: falha no leitor"));
        }

        [Fact]
        public async Task RequestsWithoutAValidTokenComeBackAsErrors()
        {
            var rest = new RestCommunicationService("http://mobile.appserver.example/getevents.php");
            // The raw Get returns the error message in its text instead of throwing.
            Assert.Contains("Acesso não autorizado.", await rest.Get("account=1&token=tok-conta-1"));
            var parameters = new List<Parameter> { new Parameter { Name = "account", Value = 1, Type = ParameterType.QueryString } };
            // The typed Post returns the error as data: code 401 with the message, and a null
            // Result.
            var denied = await rest.Post<List<EventModel>>(parameters);
            Assert.Equal((401, "Acesso não autorizado."), (denied.Error.code.Value, denied.Error.message));
            Assert.Null(denied.Result);

            var wrongPassword = new EventService(_db, "1.0", new Authentication().GetAccessToken("ana", "errada"));
            // EventService throws a RestCommunicationException for a refused account refresh.
            // Asking for event 42's detail with event 43's token throws a plain Exception instead.
            var error = await Assert.ThrowsAsync<RestCommunicationException>(() => wrongPassword.RefreshLocalTable(1, "tok-conta-1"));
            Assert.Equal("Acesso não autorizado.", error.Message);
            var events = new EventService(_db, "1.0", Token);
            var forbidden = await Assert.ThrowsAsync<Exception>(() => events.RefreshEventDetailLocalTable(42, "tok-evento-43"));
            Assert.Equal("Token inválido.", forbidden.Message);
        }
    }
}
