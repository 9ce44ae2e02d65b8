/*
 * Runs the check-in flow for event participants: checking a registration against an activity,
 * recording a participation entry locally, and uploading pending entries to the server.
 * ConfirmCheckin calls Save. Save writes a history record, updates the registration when the
 * activity is the main one, and calls DoSync when on Wi-Fi. DoSync reads unsynchronized history,
 * sends it, and on success stores those entries again flagged as synchronized. Validate stands
 * alone and reports whether a check-in is allowed. Every service is built per call from the
 * App.Current data context, version and token.
 */
using System;
using System.Resources;
using System.Threading.Tasks;
using MobileFramework.DataAccess;
using DorsaTia.Model;
using DorsaTia.Service;
using Xamarin.Forms;
using System.Linq;
using System.Collections.Generic;
using DorsaTia.Service.Contract;

namespace DorsaTia.CheckinService
{
	/// <summary>
	/// Classe Management de Atendimento.
	/// </summary>
	public class CheckinManagement
	{	
		/// <summary>
		/// Initializes a new instance of the <see cref="DorsaTia.CheckinService.CheckinManagement"/> class.
		/// </summary>
		public CheckinManagement()
		{
		}

		/// <summary>
		/// Faz a sinronização dos atendimentos pendentes.
		/// </summary>
		public async Task<bool> DoSync()
		{
			// Stays false when offline mode is on, the service is unreachable, or the server
			// returns no response.
			var result = false;

			if (Connectivity.IsServiceAvailable() && !App.Current.AppConfiguration.WorkOffline)
			{					
				var participantHistoryService = new ParticipationHistoryService(App.Current.DataContext, App.Current.AppVersion, App.Current.AuthorizationToken);

				var participantHistoryList = await participantHistoryService.GetPendingParticipantHistory();

				// Distinct drops repeated entries before upload; what counts as equal depends on
				// the model's own Equals.
				participantHistoryList = participantHistoryList.Distinct().ToList();

				//Sincroniza histórico
				var syncResult = await participantHistoryService.SyncRegistration(participantHistoryList);

				// A result code of 0 counts as success. Any other code becomes an exception
				// carrying the server message, while a null response leaves the result false.
				if (syncResult != null && syncResult.result == 0)
				{
					// The Where predicate sets synchronized on every item and keeps all of them,
					// so this line flags the whole list before it is saved back.
					participantHistoryList = participantHistoryList.Where(p => { p.synchronized = true; return true; }).Distinct().ToList();

					result = await participantHistoryService.SaveParticipationHistory(participantHistoryList);
				}
				else if (syncResult != null)
				{
					throw new Exception(syncResult.message);
				}
			}
			else
			{
				result = false;
			}

			return result;
		}

		public async Task<Tuple<bool,string>> Validate(EventRegistrationModel participant, EventModel eventModel, EventActivityModel selectedActivity)
		{
			try
			{
				var registrationService = new RegistrationService(App.Current.DataContext, App.Current.AppVersion, App.Current.AuthorizationToken);

				if (participant == null)
				{
					return new Tuple<bool,string>(false, "Não encontrado.");
				}
				else
				{
					if (!participant.IsConfirmed)
					{
						return new Tuple<bool,string>(false, participant.StatusDescription);
					}
				}

				//Faz o refresh do registro caso esteja online e não trabalhando offline
				if (!App.Current.AppConfiguration.WorkOffline)
				{
					// The local copy of this registration is refreshed before checking activities,
					// and the checks below read its refreshed activities, so they see server state.
					if (await registrationService.RefreshSingleRegistrationLocalTable(eventModel.id, eventModel.token, participant.id))
						participant.activities = (await new Repository<EventRegistrationModel>(App.Current.DataContext).FindWithChildren(participant.id)).activities;
				}

				// With a selected activity the match is by its id; with none, the participant's
				// main activity is used. The value is null when the participant has no activities
				// or none match, and the else branch below reports that case as not released.
				var participantRegistrationActivity = participant.activities != null ? participant.activities.FirstOrDefault(x =>
					(selectedActivity != null && x.id == selectedActivity.id) || (selectedActivity == null && x.id == participant.main_activity_id)) : null;

				var participantHistoryService = new ParticipationHistoryService(App.Current.DataContext, App.Current.AppVersion, App.Current.AuthorizationToken);
				var participantParticipationHistoryList = new List<EventParticipationHistoryModel>();

				if (participantRegistrationActivity != null)
				{
					participantParticipationHistoryList = await participantHistoryService.GetParticipantHistory(participantRegistrationActivity);
						
					// An existing participation, either on the activity itself or in any history
					// entry, returns true with a message. A first check-in falls through and
					// returns a null message, so callers can tell the two apart.
					if ((participantRegistrationActivity.participation != null && participantRegistrationActivity.participation.Value) ||
						participantParticipationHistoryList != null && participantParticipationHistoryList.Any(p => p.participation))
					{
						return new Tuple<bool,string>(true, "Já registrado.");
					}
				}
				else
				{
					return new Tuple<bool,string>(false, "Não liberado para esta atividade.");
				}
					
				return new Tuple<bool,string>(true, null);
			}
			catch (Exception e)
			{
				throw;
			}
		}

		/// <summary>
		/// Salva o atendimento no banco e chama o sincronizador de registro
		/// </summary>
		/// <returns>The save.</returns>
		/// <param name="participant">Participant.</param>
		/// <param name="selectedActivity">Selected activity.</param>
		/// <param name="participation">Participation.</param>
		private async Task<bool> Save(EventRegistrationModel participant, EventActivityModel selectedActivity, bool participation)
		{
			try
			{							
				var participantRegistrationActivity = participant.activities.FirstOrDefault(x =>
					(selectedActivity != null && x.id == selectedActivity.id) || (selectedActivity == null && x.id == participant.main_activity_id));

				// This only sets the in-memory activity flag; the history record built next is
				// what DoSync later uploads.
				participantRegistrationActivity.participation = participation;

				var participantParticipationHistory = new EventParticipationHistoryModel()
					{
						unique_key = participantRegistrationActivity.uniquekey,
						date_time = DateTime.Now,
						participation = participation,
						synchronized = false
					};

				var participantHistoryService = new ParticipationHistoryService(App.Current.DataContext, App.Current.AppVersion, App.Current.AuthorizationToken);
				var participantSync = await participantHistoryService.SaveParticipationHistory(participantParticipationHistory);

				// Only a check-in for the main activity also sets and saves the registration's own
				// participation flag. If the history save already returned false, participantSync
				// stays false and the registration save is skipped.
				if (participant.main_activity_id == participantRegistrationActivity.id)
				{
					//Atualiza no banco de dados
					var registrationService = new RegistrationService(App.Current.DataContext, App.Current.AppVersion, App.Current.AuthorizationToken);

					participant.participation = participation;

					participantSync = participantSync ? (await registrationService.SaveRegistration(participant)) : false;
				}

				//Se estiver com wifi, faz o sync para subir as alterações e pegar novas infos
				if (ServiceBase.IsWifiConnected)
				{
					try
					{
						await this.DoSync();
					}
					catch (Exception e)
					{
						Acr.UserDialogs.UserDialogs.Instance.ShowError(e.Message, 2000);
					}
				}

				return participantSync;
			}
			catch (Exception e)
			{
				throw;
			}
		}


		/// <summary>
		/// Confirmar Check-in
		/// </summary>
		/// <returns>The checkin.</returns>
		/// <param name="checkinParticipant">Checkin participant.</param>
		/// <param name="selectedActivity">Selected activity.</param>
		/// <param name="participation">Participation.</param>
		public async Task<bool> ConfirmCheckin(EventRegistrationModel checkinParticipant, EventActivityModel selectedActivity, bool participation)
		{
			try
			{
				// Any exception raised in Save is turned into false, so callers cannot tell an
				// error apart from a failed save.
				return await this.Save(checkinParticipant, selectedActivity, participation);
			}
			catch (Exception e)
			{
				return false;
			}
		}
	}
}
