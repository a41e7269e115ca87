/*
 * Builds the first step of a two-step picker for choosing what a cycle is started from or edited
 * from. Each top-level entry holds either the active cycle itself or a nested list of completed
 * cycles or of templates in its Context. Tapping a cycle entry opens the cycle editor on that
 * cycle directly. Tapping a group entry pushes a CycleSourcesPage filled with the group's nested
 * items, with a title and message chosen by the kind of group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELNOVO.Core.Model.Cycle;
using WELNOVO.Core.Model.Template;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PrivoLia.Views;
using PrivoLia.Helpers;

namespace PrivoLia.Pages.CycleEditor
{
    public partial class ChooseSourcePage : ContentPage
    {

        public ChooseSourcePage()
        {
            InitializeComponent();

            // SetList also subscribes the tap handler, so a second call would attach it twice and
            // each tap would be handled more than once.
            SetList();

            Title = "Choose a Source";
        }

        void SetList()
        {
			var mainListData = new List<LessShittyListViewItem>();
			var cyclesListData = new List<LessShittyListViewItem>();

			// Completed Cycles
			var cycles = Globals.CycleManager.GetAllCycles().Where(c => c.IsCompleted);
			foreach (var item in cycles)
			{
				LessShittyListViewItem cycleItem = new LessShittyListViewItem()
				{
					Text = item.Name,
					Context = item,
				};
				cyclesListData.Add(cycleItem);
			}

			var templatesListData = new List<LessShittyListViewItem>();

			//Templates
			var templates = Globals.CycleManager.GetAllTemplates();
			foreach (var item in templates)
			{
				LessShittyListViewItem templateItem = new LessShittyListViewItem()
				{
					Text = item.Name,
                    Context = item
				};
                templatesListData.Add(templateItem);
			}

			// Current Cycle is listed only when a cycle is active; its Context is the CycleModel
			// itself, which the tap handler treats as a direct jump to the editor.
			if (AppSettings.ActiveCycle != null)
			{
                mainListData.Add(new LessShittyListViewItem() { 
                    Text = "Current Cycle", 
                    Detail = "Edit the Cycle you are currently running", 
                    Context = AppSettings.ActiveCycle,
                });
                
			}
			// Completed Cycles is left out when no cycle is completed, while Templates below is
			// always added, even with no templates; the tap handler depends on this to read an
			// empty group as Templates.
			if (cyclesListData.Any())
			{
                mainListData.Add(new LessShittyListViewItem() { 
                    Text = "Completed Cycles", 
                    Detail = "Create a new Cycle based on a completed Cycle", 
                    Context = cyclesListData,
                });
			}
            mainListData.Add(new LessShittyListViewItem()
            {
				Text = "Templates",
                Detail = "Start a new Cycle of a WELNOVO Template",
				Context = templatesListData,
			});

            SelectionList.ItemsSource = mainListData;
            SelectionList.ItemTapped += SelectionList_ItemTapped;
		}

        async void SelectionList_ItemTapped(object sender, object BindingContext)
        {

			var listItem = (LessShittyListViewItem)BindingContext;

            //take to the editor, opened with the cycle we just selected
            if (listItem.Context is CycleModel)
            {
                // The editor gets the active cycle's own instance, so edits act on that object
                // rather than on a copy.
                var cycleEditor = new CycleEditorPage();
                cycleEditor.ViewModel.EditingCycle = (CycleModel)listItem.Context;

                await Navigation.PushAsync(cycleEditor);
            }
            //take to the next stage, this page, but showing what's inside the department
            //   so we can choose the specific source.
            else
            {
                var sourcesPage = new CycleSourcesPage();

                // Every non-cycle entry is assumed to hold a List of items; a Context of any other
                // type would make this cast throw.
                var data = (List<LessShittyListViewItem>)listItem.Context;
                sourcesPage.SetList(data);
                
                // The group kind is inferred from its first entry; an empty list is the Templates
                // group, since Completed Cycles is only listed when it has entries.
                if(!(data.FirstOrDefault()?.Context is CycleModel))
                {
                    sourcesPage.Title = "Choose a Template";
                    sourcesPage.SetMessage("Choose the WELNOVO Template to start a Cycle of:");
                } else {
                    sourcesPage.Title = "Choose a Cycle";
                    sourcesPage.SetMessage("Choose the completed Cycle to base your new Cycle on:");
                }
                
                await Navigation.PushAsync(sourcesPage);
            }
        }
    }
}
