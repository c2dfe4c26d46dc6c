/*
 * Scrollable list of styled toggle buttons, one per string, used as a single-choice selector.
 * ChoiceBtn tracks the button treated as current: a click unchecks it, makes the clicked button
 * current, copies its text into Choice and raises ChoiceBtnClicked. Assigning Choices rebuilds
 * every button, while AddChoice, RemoveCurrentChoice and the title and selection setters change
 * the panel one button at a time.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WelmeDor.Panels.Keyboards
{
    /// <summary>
    /// Interaction logic for TextChoiceListPanel.xaml
    /// </summary>
    public partial class TextChoiceListPanel : UserControl
    {
        /// <summary>
        /// Style for every generated button, looked up once from the resource named
        /// MetalToggleButton.
        /// </summary>
        private Style btnStyle = null;
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(TextChoiceListPanel), new FrameworkPropertyMetadata("Title"));
        internal event EventHandler ChoiceBtnClicked;
        /// <summary>
        /// Button treated as the current choice; it can differ from SelectedButton, which is found
        /// by IsChecked.
        /// </summary>
        private System.Windows.Controls.Primitives.ToggleButton ChoiceBtn;
        private List<string> _Choices = new List<string>();
        public string Choice = "";
        /// <summary>
        /// Created in code and placed into scrollVwr only once it holds a button.
        /// </summary>
        private StackPanel pnlChoices = new StackPanel();

        public TextChoiceListPanel()
        {
            InitializeComponent();
            btnStyle = FindResource("MetalToggleButton") as Style;
        }

        public List<string> Choices { get { return _Choices; } set { _Choices = value; ShowChoices(); } }
        public string Title { get { return (string)GetValue(TitleProperty); } set { SetValue(TitleProperty, value); } }

        public System.Windows.Controls.Primitives.ToggleButton SelectedButton { get
            {
                if (pnlChoices.Children.Count==0) return null;
                // Returns the first checked button, or null when none is checked.
                return pnlChoices.Children.Cast<System.Windows.Controls.Primitives.ToggleButton>().Where(b => b.IsChecked == true).FirstOrDefault();
            } }

        public void AddChoice(string choiceStr)
        {
            // The string is appended to the shared Choices list as well as shown, and the new
            // button becomes the only checked and current one.
            Choices.Add(choiceStr);
            var choiceButton = new System.Windows.Controls.Primitives.ToggleButton() {
                Content = choiceStr,
                Style = btnStyle,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                Height = 30, Padding = new Thickness(10, 4, 10, 4), Foreground = Brushes.Aqua,
            HorizontalAlignment=HorizontalAlignment.Stretch,
            FontSize=12};
            choiceButton.Click += onChoiceBtnClicked;
            pnlChoices.Children.Add(choiceButton);
            // The panel is attached here on the first add, because ShowChoices returns before
            // attaching it when the list is empty.
            if (null == scrollVwr.Content) scrollVwr.Content = pnlChoices;
            if (null!=ChoiceBtn) ChoiceBtn.IsChecked = false;
            choiceButton.IsChecked = true;
            ChoiceBtn = choiceButton;

        }

        public void RemoveCurrentChoice()
        {
            // Only the button is removed; the string stays in Choices, and ChoiceBtn is left as it
            // was.
            if (null != SelectedButton) pnlChoices.Children.Remove(SelectedButton);
        }

        public void SetCurrentChoiceTitle(string choiceStr)
        {
            // Changes the button text only, so Choices and Choice keep the old text.
            if (null != SelectedButton) SelectedButton.Content=choiceStr;
        }

        public void SetCurrentChoice(string newTxt)
        {
            Choice = newTxt;
            // Matches by exact button text. With no match, ChoiceBtn becomes null and the checks
            // stay as they were, though Choice still takes the new text.
            ChoiceBtn = pnlChoices.Children.Cast<System.Windows.Controls.Primitives.ToggleButton>().Where(b => (string)b.Content == Choice).FirstOrDefault();
            if (null != ChoiceBtn)
            {
                foreach (System.Windows.Controls.Primitives.ToggleButton tb in pnlChoices.Children)
                {
                    tb.IsChecked = false;
                }
                ChoiceBtn.IsChecked = true;
            }
        }

        private void ShowChoices()
        {
            pnlChoices.Children.Clear();
            if (Choices.Count == 0) return;
            foreach (string choice in Choices)
            {
                var choiceButton = new System.Windows.Controls.Primitives.ToggleButton()
                {
                    Content = choice,
                    Style = btnStyle,
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    Height = 30,
                    Padding = new Thickness(10, 4, 10, 4),
                    Foreground = Brushes.Aqua,
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    FontSize = 12
                };
                choiceButton.Click += onChoiceBtnClicked;
                pnlChoices.Children.Add(choiceButton);
            }
            scrollVwr.Content = pnlChoices;
            // The first button becomes current but is not checked.
            if (pnlChoices.Children.Count > 0)
                ChoiceBtn = (System.Windows.Controls.Primitives.ToggleButton)pnlChoices.Children[0];
        }


        private void onChoiceBtnClicked(object sender, RoutedEventArgs e)
        {
            if (null != ChoiceBtn) ChoiceBtn.IsChecked = false;
            ChoiceBtn = (System.Windows.Controls.Primitives.ToggleButton)sender;
            Choice = (string)ChoiceBtn.Content;
            // Raised with the clicked button as sender.
            ChoiceBtnClicked(ChoiceBtn, new EventArgs());
        }
    }
}
