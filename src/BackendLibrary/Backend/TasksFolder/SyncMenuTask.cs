/*
 * Pulls menu changes from the server and merges them into the model's menu, unless the user is in
 * the delivery cart or delivery form. ExecuteTask sends the request, making three attempts when
 * the task is marked necessary and one otherwise. It then applies the reply and schedules a save
 * while holding Model.Lock. ApplyResponseToModel copies the menu's plain fields and sorted
 * questions, then applies the remove, add and update lists for items and then for categories.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Questions;
using BackendLibrary.Backend.Network.Requests;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.LogFolder;
using Engine = BackendLibrary.Backend.EngineFolder.Engine;

namespace BackendLibrary.Backend.TasksFolder
{
	public class SyncMenuTask : Task
	{
		public SyncMenuTask(bool isNecessaryTask = false) : base("SyncMenuTask", isNecessaryTask) { }

		public override void ExecuteTask()
		{
			if (LpBackend.Instance.CurrentScreenType == ApplicationScreenType.DeliveryCartScreen || LpBackend.Instance.CurrentScreenType == ApplicationScreenType.DeliveryFormScreen)
			{
				LpLogger.LOG_I("SyncMenu canselled because of user is ordeding delivery right now");
				return;
			}

			SyncMenuRequest request = new SyncMenuRequest();
			string requestString = request.GenerateRequestAndCatchExceptions();
			if (String.IsNullOrWhiteSpace(requestString))
				throw new LpEmptyRequestException();

			int attemptsCount = IsNecessaryTask ? 3 : 1;
			string response = ServerRequester.SendPostRequest(requestString, "sync-menu", attemptsCount, null).Result;
			if (String.IsNullOrWhiteSpace(response))
				throw new LpNoResponseException();

			SyncMenuResponse syncMenuResponse = new SyncMenuResponse(response);
			lock (Model.Lock)
			{
				ApplyResponseToModel(syncMenuResponse);
				Engine.ScheduleSaveModelImmediately();
			}
		}

		private void ApplyResponseToModel(SyncMenuResponse response)
		{
			// The screen is checked again because it can change while the request is in flight.
			// Returning here leaves the menu untouched, although ExecuteTask still schedules a
			// save.
			if (LpBackend.Instance.CurrentScreenType == ApplicationScreenType.DeliveryCartScreen || LpBackend.Instance.CurrentScreenType == ApplicationScreenType.DeliveryFormScreen)
			{
				LpLogger.LOG_I("SyncMenu applying canselled because of user is ordeding delivery right now");
				return;
			}

			// A first sync finds no menu, so an empty one with version 0 is created and its fields
			// are filled from the reply below.
			if (Engine.Instance.Model.Menu == null)
				Engine.Instance.Model.Menu = new Menu(0, null, null, null, null, null, null);

			Engine.Instance.Model.Menu.Header = response.Menu.Header;
			Engine.Instance.Model.Menu.Version = response.Menu.Version;
			Engine.Instance.Model.Menu.MenuScreenText = response.Menu.MenuScreenText;
			Engine.Instance.Model.Menu.DeliveryFormText = response.Menu.DeliveryFormText;
			Engine.Instance.Model.Menu.PickUpFormText = response.Menu.PickUpFormText;

			// The questions are sorted by priority in the response's own lists before they are
			// handed to the menu.
			response.Menu.DeliveryQuestions.Sort(Question.PriorityComparator);
			Engine.Instance.Model.Menu.ApplyDeliveryQuestions(response.Menu.DeliveryQuestions);

			response.Menu.PickUpFormQuestions.Sort(Question.PriorityComparator);
			Engine.Instance.Model.Menu.ApplyPickUpQuestions(response.Menu.PickUpFormQuestions);

			Engine.Instance.Model.Menu.MinimalDeliveryOrderAmount = response.Menu.MinimalDeliveryOrderAmount;
			Engine.Instance.Model.Menu.DeliveryWorkingHoursText = response.Menu.DeliveryWorkingHoursText;
			Engine.Instance.Model.Menu.DeliveryWorkingHours = response.Menu.DeliveryWorkingHours;
			Engine.Instance.Model.Menu.ZipCodes = response.Menu.ZipCodes;
			Engine.Instance.Model.Menu.DeliveryPriceAmount = response.Menu.DeliveryPriceAmount;
			Engine.Instance.Model.Menu.DeliveryPriceFreeAfterAmount = response.Menu.DeliveryPriceFreeAfterAmount;
			Engine.Instance.Model.Menu.DeliveryEula = response.Menu.DeliveryEula;

			// Monitor locks are reentrant, so taking Model.Lock again on the thread that already
			// holds it from ExecuteTask does not block.
			lock (Model.Lock)
			{
				ApplyMenuItems(response, Engine.Instance.Model.Menu);
				ApplyCategories(response, Engine.Instance.Model.Menu);
			}

			Engine.Instance.Model.Menu.ApplyAnswersFromModelQuestions();
		}

		/// <summary>
		/// The menu passed in is the model's menu, so the checks against Engine.Instance.Model.Menu
		/// look at the list being changed. A removal needs an exact Id and Version match. An
		/// addition is skipped when that exact pair already exists. An update needs only a matching
		/// Id.
		/// </summary>
		private void ApplyMenuItems(SyncMenuResponse response, Menu menu)
		{
			LpLogger.LOG_D("Applying menu items to menu");
			if (menu.MenuItems == null)
				menu.MenuItems = new List<MenuCard>();

			foreach (MenuCard menuItem in response.MenuItemsToRemove)
			{
				// For example, removing card 5 version 2 while the menu holds card 5 version 3
				// does nothing.
				if (!Engine.Instance.Model.Menu.MenuItems.Any(card => card.Id == menuItem.Id && card.Version == menuItem.Version))
					continue;
				menu.RemoveMenuItem(menuItem);
			}

			foreach (MenuCard menuItem in response.MenuItemsToAdd)
			{
				if (Engine.Instance.Model.Menu.MenuItems.Any(card => card.Id == menuItem.Id && card.Version == menuItem.Version))
					continue;
				menu.AddMenuItem(menuItem);
			}

			foreach (MenuCard menuItem in response.MenuItemsToUpdate)
			{
				if (Engine.Instance.Model.Menu.MenuItems.All(card => card.Id != menuItem.Id))
					continue;
				menu.UpdateMenuItem(menuItem);
			}
		}

		/// <summary>
		/// Uses the same remove, add and update matching rules as ApplyMenuItems, then re-sorts the
		/// categories once after all changes.
		/// </summary>
		private static void ApplyCategories(SyncMenuResponse response, Menu menu)
		{
			LpLogger.LOG_D("Applying categories to menu");
			if (menu.Categories == null)
				menu.Categories = new List<MenuCategory>();

			foreach (MenuCategory category in response.CategoriesToRemove)
			{
				if (!Engine.Instance.Model.Menu.Categories.Any(c => c.Id == category.Id && c.Version == category.Version))
					continue;
				menu.RemoveCategory(category);
			}

			foreach (MenuCategory category in response.CategoriesToAdd)
			{
				if (Engine.Instance.Model.Menu.Categories.Any(c => c.Id == category.Id && c.Version == category.Version))
					continue;
				menu.AddCategory(category);
			}

			foreach (MenuCategory category in response.CategoriesToUpdate)
			{
				if (Engine.Instance.Model.Menu.Categories.All(c => c.Id != category.Id))
					continue;
				menu.UpdateCategory(category);
			}

			menu.SortCategories();
		}
	}
}
