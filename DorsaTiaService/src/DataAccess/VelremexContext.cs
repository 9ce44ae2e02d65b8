using MobileFramework.DataAccess;
using SQLite;
using System;
using System.Threading.Tasks;
using DorsaTia.Model;

#if __ANDROID__
using DorsaTia.Android;
#elif __IOS__
using DorsaTia.iOS;
#elif WINDOWS_PHONE || WINDOWS_UWP
using DorsaTia.UniversalWinPhone;
#endif

namespace DorsaTia.Service.DataAccess
{
    public class VelremexContext : DataAccessContext
    {
		public const string DATABASE_FILE_NAME = "velremex.db3";

		public VelremexContext()
			: base(DATABASE_FILE_NAME)
        {
        }

		public VelremexContext(string dataBaseName)
			: base(dataBaseName)
		{
		}

		public async Task<bool> CreateContextTables()
        {
            await Connection.CreateTableAsync<EventDetailModel>();
            await Connection.CreateTableAsync<EventActivityModel>();
            await Connection.CreateTableAsync<EventAttributeModel>();
            await Connection.CreateTableAsync<EventCategoryModel>();
            await Connection.CreateTableAsync<EventOptionModel>();
            await Connection.CreateTableAsync<EventRegistrationModel>();
            await Connection.CreateTableAsync<EventRegistrationActivityModel>();
            await Connection.CreateTableAsync<EventRegistrationAttributeModel>();
            await Connection.CreateTableAsync<EventStatementDetailModel>();
            await Connection.CreateTableAsync<EventStatementSummaryModel>();
            await Connection.CreateTableAsync<EventRegistrationBillingInformationModel>();
            await Connection.CreateTableAsync<EventParticipationHistoryModel>();

            return true;
        }

        private async Task<bool> DestroyContextTables()
        {
            await Connection.DropTableAsync<EventDetailModel>();
            await Connection.DropTableAsync<EventActivityModel>();
            await Connection.DropTableAsync<EventAttributeModel>();
            await Connection.DropTableAsync<EventCategoryModel>();
            await Connection.DropTableAsync<EventOptionModel>();
            await Connection.DropTableAsync<EventRegistrationModel>();
            await Connection.DropTableAsync<EventRegistrationActivityModel>();
            await Connection.DropTableAsync<EventRegistrationAttributeModel>();
            await Connection.DropTableAsync<EventStatementDetailModel>();
            await Connection.DropTableAsync<EventStatementSummaryModel>();
            await Connection.DropTableAsync<EventRegistrationBillingInformationModel>();
            await Connection.DropTableAsync<EventParticipationHistoryModel>();

            return true;
        }
    }
}
