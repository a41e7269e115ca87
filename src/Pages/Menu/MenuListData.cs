/*
 * Defines the four flyout entries and caches the pages they open, keyed by page type. Calendar
 * gets a new page on every selection, while Cycle Tools and Settings reuse one cached page. My
 * Workout first checks app settings, which may send the user to an intro page or a cycle-choice
 * page. Otherwise it rebuilds the cached workout page when a refresh is flagged or when the page
 * shows a different cycle.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using PrivoLia.Helpers;

namespace PrivoLia.Pages.Menu
{
	public class MenuListData : List<MenuItem>
	{
        public MenuItem MyWorkoutItem { get; set; }
        /// <summary>
        /// Page cache keyed by TargetPage; a cached page lasts as long as this list does.
        /// </summary>
        Dictionary<Type, Page> persistedPages = new Dictionary<Type,Page> { };

		public MenuListData()
		{
			{
                MenuItem workoutItem = new MenuItem
                {
                    Title = "My Workout", 
                    IconSource = "icon_workout.png", 
                    TargetPage = typeof(MyWorkoutPage),
                };
                MyWorkoutItem = workoutItem;
                workoutItem.GetPage = () => { return HandleMyWorkoutPage(); };
                 
                MenuItem calendarItem = new MenuItem
                {
                    Title = "Calendar", 
                    IconSource = "icon_calendar.png", 
                    TargetPage = typeof(CycleCalendarPage),
				};
                // Calendar skips the cache, so every selection builds a new page.
                calendarItem.GetPage = () => { return CreatePage (calendarItem.TargetPage, calendarItem.Title); };

				MenuItem cycleToolsItem = new MenuItem {
                    Title = "Cycle Tools", 
                    IconSource = "icon_cycle_eval.png",
					TargetPage = typeof(CycleToolsPage),
				};
				cycleToolsItem.GetPage = () => { return GetPage (cycleToolsItem); };

				MenuItem optionsItem = new MenuItem {
                    Title = "Settings", 
                    IconSource = "icon_options.png",
					TargetPage = typeof(OptionsPage),
				};
				optionsItem.GetPage = () => { return GetPage (optionsItem); };

				Add (workoutItem);
                Add (calendarItem);
				Add (cycleToolsItem);
				Add (optionsItem);
            }
        }

        private Page HandleMyWorkoutPage()
        {
            if (!AppSettings.HasCycles)
                return new IntroPage();
            if (AppSettings.ActiveCycle == null)
                return new ChangeCyclePage { Title = "Choose Your Cycle" };

            // A pending refresh removes the cached workout page and clears the flag, so the
            // GetPage call below builds a new one.
            if (AppSettings.ShouldRefreshWorkoutPage && persistedPages.ContainsKey(typeof(MyWorkoutPage)))
            {
                AppSettings.ShouldRefreshWorkoutPage = false;
                persistedPages.Remove(typeof(MyWorkoutPage));
            }


            var workoutPage = (MyWorkoutPage)GetPage(MyWorkoutItem);
            // If the cached page has no workout, or its workout belongs to a cycle other than the
            // active one (null never equals the Id), it is thrown away, and a new page is built
            // and returned without checking it again.
            if (workoutPage.ViewModel?.CurrentWorkout?.CycleId != AppSettings.ActiveCycle.Id)
            {
                persistedPages.Remove(typeof(MyWorkoutPage));
                return GetPage(MyWorkoutItem);
            }
            return workoutPage;
        }

		Page GetPage(MenuItem item)
		{
			if(!persistedPages.ContainsKey (item.TargetPage))
			{
				persistedPages.Add (item.TargetPage, CreatePage (item.TargetPage, item.Title));
            }

            return persistedPages[item.TargetPage];
		}

		Page CreatePage(Type targetPage, string title)
		{
			Page page = (Page)Activator.CreateInstance(targetPage);
			page.Title = title;
			return page;
		}
	}
}
