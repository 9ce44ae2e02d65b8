/*
 * Exercises the local data layer directly on a VelremexContext whose tables the constructor
 * creates, with no pages involved. Models are inserted together with their child collections
 * through Repository and ParticipationHistoryService, then read back. The reads confirm that
 * children return with their parent links filled in and that pending history rows are picked out.
 * The last test checks values that models compute from their own fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorsaTia.Model;
using DorsaTia.Service;
using DorsaTia.Service.DataAccess;
using MobileFramework.DataAccess;
using Xunit;

namespace DorsaTia.Tests
{
    public class DataAccessTests : Harness
    {
        /// <summary>
        /// A fresh context per test instance, since xUnit builds a new class instance for each
        /// test.
        /// </summary>
        readonly VelremexContext _db;

        public DataAccessTests()
        {
            _db = new VelremexContext();
            // Waited synchronously because a constructor cannot await. The tables must exist
            // before any test body inserts rows.
            _db.CreateContextTables().Wait();
        }

        /// <summary>
        /// Registration 7 with two activities, one attribute and billing information. No child sets
        /// registration_id, so the reads below show the repository fills it from the parent.
        /// </summary>
        static EventRegistrationModel Registration()
        {
            return new EventRegistrationModel
            {
                id = 7,
                event_id = 42,
                name = "Ana",
                activities = new List<EventRegistrationActivityModel>
                {
                    new EventRegistrationActivityModel { uniquekey = "7-1", id = 1 },
                    new EventRegistrationActivityModel { uniquekey = "7-2", id = 2 }
                },
                attributes = new List<EventRegistrationAttributeModel> { new EventRegistrationAttributeModel { uniquekey = "7-a", value = "ACME" } },
                billing_information = new EventRegistrationBillingInformationModel { uniquekey = "7", payer_name = "Ana" }
            };
        }

        [Fact]
        public async Task RowsReadBackWithTheirRelatedRows()
        {
            var registrations = new Repository<EventRegistrationModel>(_db);
            // Registration 8 has no children. It reads back with an empty activity list and null
            // billing information.
            await registrations.InsertOrReplaceAllWithChildren(new List<EventRegistrationModel> { Registration(), new EventRegistrationModel { id = 8 } });
            var read = await registrations.FindWithChildren(7);
            Assert.Equal(new[] { "7-1", "7-2" }, read.activities.Select(a => a.uniquekey).OrderBy(k => k));
            Assert.All(read.activities, a => Assert.Equal(7, a.registration_id));
            Assert.Equal("ACME", read.attributes.Single().value);
            Assert.Equal(("Ana", 7), (read.billing_information.payer_name, read.billing_information.registration_id));
            var empty = await registrations.FindWithChildren(8);
            Assert.Empty(empty.activities);
            Assert.Null(empty.billing_information);

            // Event 42 with one category and one activity. Reading either back brings its Event
            // parent. The activity has no Registration because nothing inserted here links one.
            await new Repository<EventDetailModel>(_db).InsertOrReplaceWithChildren(new EventDetailModel
            {
                id = 42,
                name = "Congresso",
                categories = new List<EventCategoryModel> { new EventCategoryModel { id = 1 } },
                activities = new List<EventActivityModel> { new EventActivityModel { id = 1 } }
            });
            Assert.Equal("Congresso", (await new Repository<EventCategoryModel>(_db).FindWithChildren(1)).Event.name);
            // GetWithChildren filters with a predicate on EventId, which holds 42 after the insert
            // through the event.
            var activity = (await new Repository<EventActivityModel>(_db).GetWithChildren(a => a.EventId == 42)).Single();
            Assert.Equal("Congresso", activity.Event.name);
            Assert.Null(activity.Registration);
        }

        [Fact]
        public async Task HistoryRowsReadBackWithTheirActivityAndPendingOnesAreSelected()
        {
            await new Repository<EventRegistrationModel>(_db).InsertOrReplaceWithChildren(Registration());
            var service = new ParticipationHistoryService(_db, "1.0", "");
            // Only the first row leaves synchronized unset, so it is the single pending row. Its
            // RegistrationActivity is loaded by matching unique key "7-1" to activity 1.
            await service.SaveParticipationHistory(new EventParticipationHistoryModel { unique_key = "7-1", participation = true, date_time = DateTime.Now });
            await service.SaveParticipationHistory(new EventParticipationHistoryModel { unique_key = "7-2", participation = true, synchronized = true });

            var pending = (await service.GetPendingParticipantHistory()).Single();
            Assert.Equal(("7-1", 1), (pending.unique_key, pending.RegistrationActivity.id));
            // Asking for activity "7-2" returns no rows here, even though a synchronized row with
            // that key was saved above.
            Assert.Empty(await service.GetParticipantHistory(new EventRegistrationActivityModel { uniquekey = "7-2" }));
        }

        [Fact]
        public void ModelDisplayRules()
        {
            var registration = new EventRegistrationModel { id = 42, locator = "AB", status_id = "I" };
            // Worked example: id 42 is zero-padded to five digits and the locator is appended,
            // giving "00042AB". Status "I" is confirmed, "C" is cancelled and null is pending.
            Assert.Equal("00042AB", registration.RegistrationCode);
            Assert.Equal(("Confirmado", true), (registration.StatusDescription, registration.IsConfirmed));
            registration.status_id = "C";
            Assert.Equal(("Cancelado", false), (registration.StatusDescription, registration.IsConfirmed));
            registration.status_id = null;
            Assert.Equal(("Pendente", false), (registration.StatusDescription, registration.IsConfirmed));

            // AvailableTickets is max_registrations minus confirmed count, floored at zero: 100 −
            // 120 gives 0 and 100 − 70 gives 30.
            Assert.Equal(0, new EventModel { max_registrations = 100, registration_confirmed_count = 120 }.AvailableTickets);
            Assert.Equal(30, new EventModel { max_registrations = 100, registration_confirmed_count = 70 }.AvailableTickets);
            // DiasRestantes counts whole days until start_date and never goes below 0 for past
            // dates.
            Assert.Equal(3, new EventModel { start_date = DateTime.Today.AddDays(3) }.DiasRestantes);
            Assert.Equal(0, new EventModel { start_date = DateTime.Today.AddDays(-3) }.DiasRestantes);
            // Key "42;1;1" gives future entries, while "42;1;0" and "42;2;0" in ServiceTests give
            // realized entries, so the third field decides.
            Assert.Equal("Lançamentos Futuros", new EventStatementSummaryModel { uniquekey = "42;1;1" }.StatementType);
        }
    }
}
