/*
 * Lets the user pick a waypoint by typing an identifier of up to 7 characters, on the physical
 * keyboard or on on-screen letter and number buttons. Each text change rebuilds a row of choice
 * buttons. When chkSearch is checked, airports are listed by name from 2 characters on; otherwise
 * nav fixes are listed by identifier from 3 characters on, both queried through DataMgr around
 * Position. Accepting uses the tapped choice or else the first one, and only when that gives a
 * waypoint does it clear the text, copy its position and invoke AcceptBtn_Clicked. The scroll
 * buttons page through the choice row in steps of 6 using two shared indices.
 */
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Data.SQLite;
using WelmeDor.UIControls;

namespace WelmeDor.Panels.Keyboards
{
    /// <summary>
    /// Interaction logic for WptKeyboard.xaml
    /// </summary>
    public partial class WptKeyboard : UserControl
    {
        /// <summary>
        /// Indices into stackWptChoices.Children of the choices last brought into view by the
        /// scroll buttons; nothing here resets them when the row is rebuilt, so each use is
        /// bounds-checked.
        /// </summary>
        int leftListIndex = 0;
        int rightListIndex = 0;

        /// <summary>
        /// Public delegate fields rather than events; the keyboard invokes them with itself as
        /// sender after a waypoint is accepted or back is pressed.
        /// </summary>
        public EventHandler<RoutedEventArgs> AcceptBtn_Clicked;
        public EventHandler<RoutedEventArgs> BackBtn_Clicked;

        public WptKeyboard()
        {
            InitializeComponent();
            this.txtValue.KeyDown += OnTxtValue_KeyDown;
            this.txtValue.TextChanged += OnTxtValue_Changed;
            this.txtValue.Focus();
            this.txtValue.IsVisibleChanged += OnTxtValueVisibleChanged;
        }

        /// <summary>
        /// Reference point for the DataMgr searches and distance tooltips; picking or accepting a
        /// waypoint replaces it with that waypoint's position, so the next search uses the last
        /// pick's position.
        /// </summary>
        public GeoPoint Position { get; set; }
        /// <summary>
        /// Null until a choice is tapped or accept falls back to the first choice; any non-empty
        /// text change clears it.
        /// </summary>
        internal Wpt selectedWpt { get; set; }

        private void OnTxtValueVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if(this.txtValue.Visibility == Visibility.Visible)
            {
                this.txtValue.Focus();
            }
            // Runs on every visibility change, enabling accept only when at least 3 characters are
            // already typed.
            if(this.txtValue.Text.Length < 3)
            {
                this.btnAccept.IsEnabled = false;
            }
            else
            {
                this.btnAccept.IsEnabled = true;
            }
        }

        private void OnTxtValue_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                if (this.txtValue.Text.Length > 2)
                {
                    btnAccept.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                }
            }
        }

        private void OnTxtValue_Changed(object sender, RoutedEventArgs e)
        {
            // Typing after a pick discards it, so accept uses the new choices instead of an old
            // waypoint; empty text, which accept itself sets, keeps the selection.
            if (this.txtValue.Text.Length > 0)
            {
                this.selectedWpt = null;
            }
            if (this.txtValue.Text.Length > 7)
            {
                // E.g. 'ABCDEFGH' becomes 'ABCDEFG'; assigning Text raises this handler again, and
                // the checks below read the trimmed text.
                this.txtValue.Text = this.txtValue.Text.Substring(0, 7);
            }
            // Airport search starts at 2 characters and leaves accept's enabled state alone; fix
            // search starts at 3 and ties accept to it.
            if(this.chkSearch.IsChecked == true)
            {
                if(this.txtValue.Text.Length > 1)
                {
                    SearchAirports();
                }
                else
                {
                    this.stackWptChoices.Children.Clear();
                }
            }
            else
            {
                if (this.txtValue.Text.Length > 2)
                {
                    this.ShowChoices();
                    this.btnAccept.IsEnabled = true;
                }
                else
                {
                    this.stackWptChoices.Children.Clear();
                    this.btnAccept.IsEnabled = false;
                }
            }
        }

        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            this.txtValue.Clear();
            this.stackWptChoices.Children.Clear();
        }

        private void btnBackspace_Click(object sender, RoutedEventArgs e)
        {
            if (this.txtValue.Text.Length > 0)
            {
                this.txtValue.Text = this.txtValue.Text.Substring(0, this.txtValue.Text.Length - 1);
            }
        }

        private void btnAccept_Click(object sender, RoutedEventArgs e)
        {
            // With no pick, the first choice button is used, e.g. typing 'ABC' then Enter accepts
            // the first fix listed; with no choices nothing is accepted.
            if (this.stackWptChoices.Children.Count > 1 && this.selectedWpt == null)
            {
                ImageTextButton wptBtn = (ImageTextButton)this.stackWptChoices.Children[0];
                this.selectedWpt = (Wpt)wptBtn.Tag;
            }
            else if (this.stackWptChoices.Children.Count == 1 && this.selectedWpt == null)
            {
                this.selectedWpt = (Wpt)((Button)this.stackWptChoices.Children[0]).Tag;
            }
            if (this.selectedWpt != null)
            {
                // Clearing raises TextChanged with empty text, which empties the choice row but
                // keeps selectedWpt, since only non-empty text resets it.
                this.txtValue.Text = "";
                this.Position = selectedWpt.Position;
                this.AcceptBtn_Clicked?.Invoke(this, e);
            }
        }

        public void btnBack_Click(object sender, RoutedEventArgs e)
        {
            this.BackBtn_Clicked?.Invoke(this, e);
        }

        private void onNumberBtnPressed(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;
            // A button named Btn7 appends '7', relying on each number button's name ending in its
            // digit.
            char c = btn.Name.Last();
            this.txtValue.Text += c.ToString();
        }

        private void onLetterBtnPressed(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;
            // Appends the whole name upper-cased, so a button named 'q' adds 'Q'.
            this.txtValue.Text += btn.Name.ToUpper();
        }

        private void SearchAirports()
        {
            List<Airport> list = DataMgr.GetAirportsStartingWith(this.txtValue.Text, this.Position, 6).Distinct().OrderBy(a => a.Name).ToList();
            this.stackWptChoices.Children.Clear();
            foreach (Airport ap in list)
            {
                Wpt wpt = new Wpt(ap);
                // Long airport names are cut to 10 characters on the button; the tooltip keeps the
                // identifier and the full name.
                var wptBtn = new ImageTextButton
                {
                    ImageResourceName = wpt.ImageName,
                    Margin = new Thickness(3, 0, 0, 0),
                    Tag = wpt,
                    Text = wpt.Name.Substring(0, Math.Min(10, wpt.Name.Length)),
                };
                wptBtn.Click += onFixChoiceClicked;
                wptBtn.ToolTip = wpt.Identifier + ": " + wpt.Name;
                this.stackWptChoices.Children.Add(wptBtn);
            }
        }

        private void ShowChoices()
        {
            List<NavFix> list = DataMgr.GetNavFixesStartingWith(this.txtValue.Text, this.Position, 12).OrderBy(f => f.Identifier).ToList();
            this.stackWptChoices.Children.Clear();
            if (list.Count > 0)
            {
                // A match that equals the typed text ignoring case, e.g. 'abc' for fix ABC, is
                // added first and then removed from the list so it isn't added twice.
                var exact = list.Where(f => f.Identifier.ToLower() == this.txtValue.Text.ToLower()).FirstOrDefault();
                if(exact != null)
                {
                    Wpt wpt = new Wpt(exact);
                    var wptBtn = new ImageTextButton
                    {
                        ImageResourceName = wpt.ImageName,
                        Margin = new Thickness(5, 0, 0, 0),
                        Tag = wpt,
                        Text = wpt.Identifier,
                    };
                    wptBtn.Click += onFixChoiceClicked;
                    // The tooltip shows the distance from Position, rounded to a whole number.
                    wptBtn.ToolTip = "Dist: " + Math.Round(wpt.Position.DistanceTo(this.Position), 0).ToString();
                    this.stackWptChoices.Children.Add(wptBtn);
                    list.Remove(exact);
                }
                foreach (NavFix f in list)
                {
                    Wpt wpt = new Wpt(f);
                    var wptBtn = new ImageTextButton
                    {
                        ImageResourceName = wpt.ImageName,
                        Margin = new Thickness(5, 0, 0, 0),
                        Tag = wpt,
                        Text = wpt.Identifier,
                    };
                    wptBtn.Click += onFixChoiceClicked;
                    wptBtn.ToolTip = "Dist: " + Math.Round(wpt.Position.DistanceTo(this.Position), 0).ToString();
                    this.stackWptChoices.Children.Add(wptBtn);
                }
            }
        }

        private void onFixChoiceClicked(object sender, RoutedEventArgs e)
        {
            ImageTextButton btn = (ImageTextButton)sender;
            this.selectedWpt = (Wpt)btn.Tag;
            this.Position = this.selectedWpt.Position;
            // Raising accept at once lets one tap finish the entry, and since selectedWpt is now
            // set, accept uses it rather than the first choice.
            this.btnAccept.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }

        private void btnScrollLeft_Click(object sender, EventArgs e)
        {
            if (this.leftListIndex > 0)
            {
                // If the step passes zero, rightListIndex drops by the overshoot and leftListIndex
                // is clamped to 0: from 6 it lands on 0 and rightListIndex stays, from 5 it
                // reaches -1 and rightListIndex drops by 1.
                this.leftListIndex -= 6;
                this.rightListIndex -= Math.Abs(this.leftListIndex);
                if(this.leftListIndex < 0)
                {
                    this.leftListIndex = 0;
                }
            }
            if (this.leftListIndex < this.stackWptChoices.Children.Count)
            {
                ((ImageTextButton)this.stackWptChoices.Children[leftListIndex]).BringIntoView();
            }
        }

        private void btnScrollRight_Click(object sender, EventArgs e)
        {
            // Pages right by 6 while that stays below the last index, otherwise snaps to the last
            // child, e.g. with 12 choices and right at 6, idx 12 fails, so right becomes 11 and
            // left 5.
            int idx = this.rightListIndex + 6;
            if(idx < (this.stackWptChoices.Children.Count - 1))
            {
                this.rightListIndex = idx;
                this.leftListIndex += 6;
            }
            else
            {
                this.rightListIndex = this.stackWptChoices.Children.Count - 1;
                this.leftListIndex = Math.Max(0, this.rightListIndex - 6);
            }
            // With no choices rightListIndex becomes -1, so this check skips scrolling.
            if (this.rightListIndex >= 0 && this.rightListIndex < this.stackWptChoices.Children.Count)
            {
                ((ImageTextButton)this.stackWptChoices.Children[rightListIndex]).BringIntoView();
            }
        }
    }
}
