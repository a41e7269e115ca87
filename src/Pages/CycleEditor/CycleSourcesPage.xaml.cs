using System;
using System.Collections.Generic;
using WELNOVO.Core.Model.Cycle;
using WELNOVO.Core.Model.Template;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PrivoLia.Views;
using PrivoLia.Helpers;
using Newtonsoft.Json;

namespace PrivoLia.Pages.CycleEditor
{
    public partial class CycleSourcesPage : ContentPage
    {
        

        public CycleSourcesPage()
        {
            InitializeComponent();
			
            SelectionList.ItemTapped += SelectionList_ItemTapped;
        }

        public void SetList(List<LessShittyListViewItem> list)
        {
            
            SelectionList.ItemsSource = list;
        }
        public void SetMessage(string message)
        {
            messageLabel.Text = message;
        }

        async void SelectionList_ItemTapped(object sender, object BindingContext)
        {
			var listItem = (LessShittyListViewItem)BindingContext;

			//this is the object to use to init the editor's model
			TemplateModel templateModel = listItem.Context as TemplateModel;
            CycleModel cycleModel = listItem.Context as CycleModel;
			CycleModel passedModel = null;

			//if we are building from an existing template, it will be the one we just loaded
			if (templateModel != null)
				passedModel = CycleModel.FromTemplate(Globals.CycleManager.GetTemplateById(templateModel.Id));

            //if we are building from a cycle, we need to attack it to the right template
            if (cycleModel != null)
            {
                templateModel = Globals.CycleManager.GetTemplateById(cycleModel.TemplateId);

                // A JSON round trip gives an independent deep copy, so clearing dates and the
                // completed flag never touches the source cycle.
                passedModel = JsonConvert.DeserializeObject<CycleModel>(JsonConvert.SerializeObject(cycleModel));
                passedModel.Id = Guid.NewGuid();
                passedModel.LastDay = null;
                passedModel.FirstDay = null;
                passedModel.IsCompleted = false;

                // The name uses the source's template, so this throws if GetTemplateById returns
                // null for the stored TemplateId.
                passedModel.Name = $"{templateModel.Name} - Cycle {DateTime.Today.ToString("MM/dd")}";
            }

			//init the editor
			var cycleEditor = new CycleEditorPage();
			cycleEditor.ViewModel.EditingCycle = passedModel;

			//and away we go, to the editor!
			await Navigation.PushAsync(cycleEditor);
		}


        


    }
}
