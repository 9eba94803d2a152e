using System;
using Sumo.Support.Conversion;

namespace Sumo.SumoExport
{
    public class General
    {
        SumoAPI _api;

        private SumoMenu _mainmenu = null;

        /// <summary>
        /// Gets the Main Menu.
        /// </summary>
        public SumoMenu MainMenu
        {
            get
            {
                if (this._mainmenu == null)
                    this._mainmenu = new SumoMenu(this._api, this._api.Environment.MainForm.menu.Items);
                return this._mainmenu;
            }
        }

        internal General(SumoAPI api)
        {
            this._api = api;
        }

        public void SelectMainTab(MainTabs tab)
        {
            int oldtab = this._api.Environment.MainForm.tc.SelectedTabIndex;
            int newtab = -1;
            bool force = true;
            switch (tab)
            {
                case MainTabs.Configure: newtab = 0; break;
                case MainTabs.ModelSetup: newtab = 1; break;
                case MainTabs.PlantWide: newtab = 2; break;
                case MainTabs.InputConstants: newtab = 3; break;
                // Both input tabs share tab index 3. InputDynamics passes force false, while the
                // others force the switch.
                case MainTabs.InputDynamics: newtab = 3; force = false; break;
                // A value not listed here, such as Welcome, leaves newtab at -1 for the tab
                // handler to deal with.
                case MainTabs.OutputSetup: newtab = 4; break;
                case MainTabs.Simulate: newtab = 5; break;
            }
            this._api.Environment.MainForm.tc_TabPageSelected(this,
                new Sumo.GUI.Basic.Panels.DyTabPageSelectedEventArgs(new System.Drawing.Point(), newtab, oldtab, force));
        }

        /// <summary>
        /// Gets tehe currently selected tab
        /// </summary>
        /// <returns>The currently selected main tab</returns>
        public MainTabs GetMainTab()
        {
            // The checks run in this order because the first selected panel wins. Welcome is
            // returned when no panel is selected.
            if (this._api.Environment.InputSetup.PanelSelected)
                return MainTabs.InputDynamics;
            if (this._api.Environment.InputConstants.PanelSelected)
                return MainTabs.InputConstants;
            if (this._api.Environment.ModelSetup.PanelSelected)
                return MainTabs.ModelSetup;
            if (this._api.Environment.OutputSetup.PanelSelected)
                return MainTabs.OutputSetup;
            if (this._api.Environment.PlantSetup.PanelSelected)
                return MainTabs.Configure;
            if (this._api.Environment.PlantWide.PanelSelected)
                return MainTabs.PlantWide;
            if (this._api.Environment.Simulate.PanelSelected)
                return MainTabs.Simulate;

            return MainTabs.Welcome;
        }


        /// <summary>
        /// Determines the translation of the string based on the current language setting.
        /// </summary>
        /// <param name="str">The string expression</param>
        /// <param name="args">Arguments to replace tokens with (TOKEN, LANGUAGEEXPRESSION). Tokens are specified in the format "@EXPR1" within the str expression</param> 
        /// <returns>The Translated expression, or if no translation is present at the current language, the original string</returns>
        public String TranslateToCurrentLanguage(String str, params String[] args)
        {
            return LanguageSupport.Instance().Translate(str, args);
        }
    }


}
