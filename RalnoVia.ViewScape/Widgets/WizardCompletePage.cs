using System;
using RalnoVia.Action;
using System.Windows.Forms;

namespace RalnoVia.ViewScape.Widgets
{
    /**
     * The WizardCompletePage is shown when the wizard completes
     *
     * In general, this page shows a number of options about the
     * app being installed, such as whether or not to run it or
     * whether to run it at startup. Each of the items in the list
     * that are returned by the Options list can support a special
     * attached property ActionProperty, which specifies an
     * IAction that can execute when the option is activated.
     * Thus, a page can be created that is actionable based on 
     * the IAction pushing.
     *
     * That said, it is also possible to invoke more arbitrary
     * handling. 
     *
     * Note that an option need not be full screen. If it is
     * not, then it will be rendered within a larger control
     * that has a title and subtitle. It is via these two properties
     * that we can use generic descriptive terms, like "Finish", instead
     * of showing the full details. Thus, we might not include a full "summary"
     * of a screen and instead rely on just using "Finish"
     */
    public class WizardCompletePage : WizardPage
    {
        /**
         * The ActionProperty allows an IAction to be associated
         * with the option.
         *
         * This property is defined on list items
         */
        public static readonly DependencyProperty ActionProperty =
            DependencyProperty.RegisterAttached(
                "Action",
                typeof(IAction),
                typeof(WizardCompletePage));

        /**
         * The CompletionPhaseProperty determines in which phases the action
         * is performed, and whether it is performed regardless of the
         * selection state in the page
         */
        public static readonly DependencyProperty CompletionPhaseProperty =
            DependencyProperty.RegisterAttached(
                "CompletionPhase",
                typeof(CompletionPhase),
                typeof(WizardCompletePage),
                CompletionPhase.None);

        /**
         * The list of options that is to be displayed
         */
        private BaseList _options;

        public WizardCompletePage()
        {
            // Exit-phase actions are driven by application exit, not by this page closing.
            Application.ApplicationExit += OnApplicationExit;
        }

        /**
         * This represents the actions that can be invoked when the user closes the
         * app being installed
         */
        public BaseList Options
        {
            get { return _options; }
            set
            {
                if (_options != null)
                {
                    // Unhook the old list first so that its activations stop reaching this page
                    // and it leaves the page's children.
                    _options.ItemActivated -= OnItemActivated;
                    Remove(_options);
                }
                _options = value;
                // A null value leaves no options, and ExecuteActions then does nothing.
                if (_options == null) return;
                _options.ItemActivated += OnItemActivated;
                Add(_options);
                _options.Focus();
            }
        }

        public override void Commit()
        {
            ExecuteActions(CompletionPhase.Commit);
        }

        private void OnApplicationExit(object sender, EventArgs e)
        {
            // Exit actions run only when the wizard ended in the Finished state. In any other
            // state, none of them run.
            if (WizardFrame.WizardState != WizardState.Finished) return;
            ExecuteActions(CompletionPhase.Exit);
        }

        private void OnItemActivated(object sender, ItemActivatedArgs args)
        {
            /*
             * When an item is activated -- i.e. the checkbox is set to true on an item, or it is selected, etc. --
             * we can cause an action to be invoked. However, there is also the case that the program can 
             * cause an action to be invoked when the app is completed. Thus, we need to consider both conditions,
             * with the choice that one is only invoked if explicitly prompted
             */

            //Case #1: Action invoked when the checkbox is set
            ExecuteActions(CompletionPhase.WhenActivated);

            //Case #2: Activating an item finishes the wizard
            WizardFrame.Finish();
        }

        private void ExecuteActions(CompletionPhase phase)
        {
            // Failure to meet preconditions
            if (_options == null) return;

            /*
             * Now, loop through each item to invoke the actions. 
             */
            foreach (TextListItem item in _options.Items)
            {
                IAction action = item.GetValue(ActionProperty) as IAction;
                if (action == null) continue;

                // An item without this property set reads back as CompletionPhase.None.
                CompletionPhase itemPhase = (CompletionPhase)item.GetValue(CompletionPhaseProperty);
                // The phases are combined as flags, so one item can take part in several phases,
                // for example Commit and Exit.
                if ((itemPhase & phase) == 0) continue; // Binary AND

                // Invoke the meaning of this item if 
                //  1) This item is selected and matches the phase, or
                //  2) Specified to always execute
                if (item == _options.SelectedItem || ((itemPhase & CompletionPhase.Always) != 0)) action.Execute();
            }
        }
    }
}
