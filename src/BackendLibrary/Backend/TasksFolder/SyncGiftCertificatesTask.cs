/*
 * Downloads the current gift certificate list and images and replaces the model's copies with
 * them. Request and response failures are thrown before the model is touched, so a failed sync
 * leaves the previous certificates in place.
 */
using System;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.Network.Requests;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.CacheFolder;
using Engine = BackendLibrary.Backend.EngineFolder.Engine;

namespace BackendLibrary.Backend.TasksFolder
{
	public class SyncGiftCertificatesTask : Task
	{
		public SyncGiftCertificatesTask(bool isNecessaryTask = false) : base("SyncGiftCertificatesTask", isNecessaryTask) { }

		public override void ExecuteTask()
		{
			SyncGiftCertificatesRequest request = new SyncGiftCertificatesRequest();
			string requestString = request.GenerateRequestAndCatchExceptions();
			if (String.IsNullOrWhiteSpace(requestString))
				throw new LpEmptyRequestException();

			string response = ServerRequester.SendPostRequest(requestString, "sync-gift-certificates", 1, null).Result;
			if (String.IsNullOrWhiteSpace(response))
				throw new LpNoResponseException();

			SyncGiftCertificatesResponse syncGiftCertificatesResponse = new SyncGiftCertificatesResponse(response);
			// Under the model lock, old certificate images are deleted, the new version, images
			// and items are assigned, and a save is scheduled. Other threads that take the same
			// lock therefore never see a half-applied update.
			lock (Model.Lock)
			{
				ImagesCache.DeleteOldGiftCertificatesImages();
				ApplyResponseToModel(syncGiftCertificatesResponse);
				Engine.ScheduleSaveModelImmediately();
			}
		}

		private void ApplyResponseToModel(SyncGiftCertificatesResponse response)
		{
			Engine.Instance.Model.GiftCertificateVersion = response.Version;
			Engine.Instance.Model.GiftCertificateImages = response.GiftCertificatesImages;

			Engine.Instance.Model.GiftCertificateItems = response.GiftCertificateItems;
		}
	}
}
