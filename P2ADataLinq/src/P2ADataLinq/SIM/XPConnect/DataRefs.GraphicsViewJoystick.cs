/*
 * Builds descriptors for X-Plane graphics-view and joystick datarefs, one static property per
 * dataref. Each getter creates a new DataRefElement holding a fixed path, a units string, a
 * description and the class's DefaultFrequency, and leaves Value at its float.MinValue initial
 * state. No instance is cached, so two reads of the same property give two separate objects:
 * setting Value or Frequency on one never shows on the other, and a reference comparison between
 * them is false. Callers that need the latest value must keep the instance they subscribed with
 * rather than reading the property again.
 */
using System.Linq;
using System.Speech.Synthesis;
using System.ComponentModel;
using P2ADataLinq.SIM.XPConnect;

namespace P2ADataLinq.SIM.XPConnect
{
    public sealed partial class DataRefs
    {
        /// <summary>
        /// The four panel_visible_pnl entries differ only in their last letter (l, b, r, t), and
        /// the DataRef string is the only field that tells them apart. Their Units, Description and
        /// Frequency are identical, so any lookup that must find one of these entries has to match
        /// on DataRef.
        /// </summary>
        public static DataRefElement GraphicsViewPanelVisiblePnlL
        {
            // Frequency is read from DefaultFrequency each time the getter runs, so an element
            // built now takes whatever that member holds at this moment. An element built earlier
            // keeps the rate it was given and does not follow later changes.
            get { return new DataRefElement() { DataRef = @"sim/graphics/view/panel_visible_pnl_l", Units = "bool", Description = "true if the currently visible panel is setup to render in special region fo the panel This will always be 0 if there is no special regino in the panel texture where the 3-d panel resides.", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement GraphicsViewPanelVisiblePnlB
        {
            get { return new DataRefElement() { DataRef = @"sim/graphics/view/panel_visible_pnl_b", Units = "bool", Description = "true if the currently visible panel is setup to render in special region fo the panel This will always be 0 if there is no special regino in the panel texture where the 3-d panel resides.", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement GraphicsViewPanelVisiblePnlR
        {
            get { return new DataRefElement() { DataRef = @"sim/graphics/view/panel_visible_pnl_r", Units = "bool", Description = "true if the currently visible panel is setup to render in special region fo the panel This will always be 0 if there is no special regino in the panel texture where the 3-d panel resides.", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement GraphicsViewPanelVisiblePnlT
        {
            get { return new DataRefElement() { DataRef = @"sim/graphics/view/panel_visible_pnl_t", Units = "bool", Description = "true if the currently visible panel is setup to render in special region fo the panel This will always be 0 if there is no special regino in the panel texture where the 3-d panel resides.", Frequency = DefaultFrequency}; }
        }
        /// <summary>
        /// The panel_total_win group uses the same l/b/r/t suffix pattern and the same "bool"
        /// Units. It also carries word for word the Description text of the panel_visible_pnl
        /// group, so Description cannot be used to tell the two groups apart. Only the path
        /// separates them, for example "sim/graphics/view/panel_total_win_l" against
        /// "sim/graphics/view/panel_visible_pnl_l".
        /// </summary>
        public static DataRefElement GraphicsViewPanelTotalWinL
        {
            get { return new DataRefElement() { DataRef = @"sim/graphics/view/panel_total_win_l", Units = "bool", Description = "true if the currently visible panel is setup to render in special region fo the panel This will always be 0 if there is no special regino in the panel texture where the 3-d panel resides.", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement GraphicsViewPanelTotalWinB
        {
            get { return new DataRefElement() { DataRef = @"sim/graphics/view/panel_total_win_b", Units = "bool", Description = "true if the currently visible panel is setup to render in special region fo the panel This will always be 0 if there is no special regino in the panel texture where the 3-d panel resides.", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement GraphicsViewPanelTotalWinR
        {
            get { return new DataRefElement() { DataRef = @"sim/graphics/view/panel_total_win_r", Units = "bool", Description = "true if the currently visible panel is setup to render in special region fo the panel This will always be 0 if there is no special regino in the panel texture where the 3-d panel resides.", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement GraphicsViewPanelTotalWinT
        {
            get { return new DataRefElement() { DataRef = @"sim/graphics/view/panel_total_win_t", Units = "bool", Description = "true if the currently visible panel is setup to render in special region fo the panel This will always be 0 if there is no special regino in the panel texture where the 3-d panel resides.", Frequency = DefaultFrequency}; }
        }
        /// <summary>
        /// The panel_visible_win entries form the third four-member l/b/r/t group. Together with
        /// the two groups above that makes twelve panel-region properties. Every one of them shares
        /// a single Description string and the "bool" units.
        /// </summary>
        public static DataRefElement GraphicsViewPanelVisibleWinL
        {
            get { return new DataRefElement() { DataRef = @"sim/graphics/view/panel_visible_win_l", Units = "bool", Description = "true if the currently visible panel is setup to render in special region fo the panel This will always be 0 if there is no special regino in the panel texture where the 3-d panel resides.", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement GraphicsViewPanelVisibleWinB
        {
            get { return new DataRefElement() { DataRef = @"sim/graphics/view/panel_visible_win_b", Units = "bool", Description = "true if the currently visible panel is setup to render in special region fo the panel This will always be 0 if there is no special regino in the panel texture where the 3-d panel resides.", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement GraphicsViewPanelVisibleWinR
        {
            get { return new DataRefElement() { DataRef = @"sim/graphics/view/panel_visible_win_r", Units = "bool", Description = "true if the currently visible panel is setup to render in special region fo the panel This will always be 0 if there is no special regino in the panel texture where the 3-d panel resides.", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement GraphicsViewPanelVisibleWinT
        {
            get { return new DataRefElement() { DataRef = @"sim/graphics/view/panel_visible_win_t", Units = "bool", Description = "true if the currently visible panel is setup to render in special region fo the panel This will always be 0 if there is no special regino in the panel texture where the 3-d panel resides.", Frequency = DefaultFrequency}; }
        }
        /// <summary>
        /// The three head-position entries give "meters" as their Units, while the three head-angle
        /// entries that follow give "degrees". A consumer that formats or converts by Units can
        /// therefore treat the two sets differently, even though all six share one Description.
        /// </summary>
        public static DataRefElement GraphicsViewPilotsHeadX
        {
            get { return new DataRefElement() { DataRef = @"sim/graphics/view/pilots_head_x", Units = "meters", Description = "the location of the pilots head in OpenGL coordinates.", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement GraphicsViewPilotsHeadY
        {
            get { return new DataRefElement() { DataRef = @"sim/graphics/view/pilots_head_y", Units = "meters", Description = "the location of the pilots head in OpenGL coordinates.", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement GraphicsViewPilotsHeadZ
        {
            get { return new DataRefElement() { DataRef = @"sim/graphics/view/pilots_head_z", Units = "meters", Description = "the location of the pilots head in OpenGL coordinates.", Frequency = DefaultFrequency}; }
        }
        /// <summary>
        /// The angle entries end in psi, the and phi, and each is paired by name with its own
        /// property. Like every element here, each starts with Value equal to float.MinValue. A
        /// reader can use that sentinel to tell that no sample has arrived yet, for example before
        /// the first update for pilots_head_psi.
        /// </summary>
        public static DataRefElement GraphicsViewPilotsHeadPsi
        {
            get { return new DataRefElement() { DataRef = @"sim/graphics/view/pilots_head_psi", Units = "degrees", Description = "the location of the pilots head in OpenGL coordinates.", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement GraphicsViewPilotsHeadThe
        {
            get { return new DataRefElement() { DataRef = @"sim/graphics/view/pilots_head_the", Units = "degrees", Description = "the location of the pilots head in OpenGL coordinates.", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement GraphicsViewPilotsHeadPhi
        {
            get { return new DataRefElement() { DataRef = @"sim/graphics/view/pilots_head_phi", Units = "degrees", Description = "the location of the pilots head in OpenGL coordinates.", Frequency = DefaultFrequency}; }
        }
        /// <summary>
        /// The click entries report "float" as their Units instead of a physical unit. The plain x
        /// and y paths and the _pixels paths below are separate datarefs with one shared
        /// Description. Requesting one of them does not fill in the other.
        /// </summary>
        public static DataRefElement GraphicsViewClick3dX
        {
            get { return new DataRefElement() { DataRef = @"sim/graphics/view/click_3d_x", Units = "float", Description = "this is a debugging ref - x,y pixel of glut click operates on plugin SDK C BELOW - note if format/planner is open then X and Y are cordinates into Format/Planner.", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement GraphicsViewClick3dY
        {
            get { return new DataRefElement() { DataRef = @"sim/graphics/view/click_3d_y", Units = "float", Description = "this is a debugging ref - x,y pixel of glut click operates on plugin SDK C BELOW - note if format/planner is open then X and Y are cordinates into Format/Planner.", Frequency = DefaultFrequency}; }
        }
        /// <summary>
        /// The _pixels variants are built exactly like click_3d_x and click_3d_y and differ only in
        /// the path suffix. Selecting the right coordinate form depends on the caller choosing the
        /// property with the matching name.
        /// </summary>
        public static DataRefElement GraphicsViewClick3dXPixels
        {
            get { return new DataRefElement() { DataRef = @"sim/graphics/view/click_3d_x_pixels", Units = "float", Description = "this is a debugging ref - x,y pixel of glut click operates on plugin SDK C BELOW - note if format/planner is open then X and Y are cordinates into Format/Planner.", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement GraphicsViewClick3dYPixels
        {
            get { return new DataRefElement() { DataRef = @"sim/graphics/view/click_3d_y_pixels", Units = "float", Description = "this is a debugging ref - x,y pixel of glut click operates on plugin SDK C BELOW - note if format/planner is open then X and Y are cordinates into Format/Planner.", Frequency = DefaultFrequency}; }
        }
        /// <summary>
        /// The local_map group repeats the l/b/r/t suffix pattern, with "bool" units and a
        /// Description that names local-map visibility. As with the panel groups, the suffix in
        /// DataRef is what makes the four elements distinct.
        /// </summary>
        public static DataRefElement GraphicsViewLocalMapL
        {
            get { return new DataRefElement() { DataRef = @"sim/graphics/view/local_map_l", Units = "bool", Description = "true when the local map is visible. (Not the main map.", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement GraphicsViewLocalMapB
        {
            get { return new DataRefElement() { DataRef = @"sim/graphics/view/local_map_b", Units = "bool", Description = "true when the local map is visible. (Not the main map.", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement GraphicsViewLocalMapR
        {
            get { return new DataRefElement() { DataRef = @"sim/graphics/view/local_map_r", Units = "bool", Description = "true when the local map is visible. (Not the main map.", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement GraphicsViewLocalMapT
        {
            get { return new DataRefElement() { DataRef = @"sim/graphics/view/local_map_t", Units = "bool", Description = "true when the local map is visible. (Not the main map.", Frequency = DefaultFrequency}; }
        }
        /// <summary>
        /// This is the only entry in this part of the class whose Units is "int". The value still
        /// travels in the float Value property of DataRefElement. A count such as 2 passes is
        /// therefore held as 2.0f, and a caller wanting an integer has to convert it back.
        /// </summary>
        public static DataRefElement GraphicsViewDomeNumberOfPasses
        {
            get { return new DataRefElement() { DataRef = @"sim/graphics/view/dome_number_of_passes", Units = "int", Description = "how many rendering passes the dome has - usually one per vis. buffer.", Frequency = DefaultFrequency}; }
        }
        /// <summary>
        /// The Units here is "boolean" while the panel and map entries above use "bool". Code that
        /// groups or formats elements by their Units string must accept both spellings. The
        /// Description for this entry and the next is an empty string.
        /// </summary>
        public static DataRefElement GraphicsViewEqTrackir
        {
            get { return new DataRefElement() { DataRef = @"sim/graphics/view/eq_trackir", Units = "boolean", Description = "", Frequency = DefaultFrequency}; }
        }
        /// <summary>
        /// hide_yoke is the second "boolean" entry with an empty Description. Like every other
        /// entry, it has no text a user interface could show beyond the path itself.
        /// </summary>
        public static DataRefElement GraphicsViewHideYoke
        {
            get { return new DataRefElement() { DataRef = @"sim/graphics/view/hide_yoke", Units = "boolean", Description = "", Frequency = DefaultFrequency}; }
        }
        /// <summary>
        /// The three joystick state entries are "boolean" datarefs whose Description strings hold
        /// encoded meanings for particular values. Those strings are copied unchanged into each new
        /// element; nothing in this class reads or checks them.
        /// </summary>
        public static DataRefElement JoystickHasJoystick
        {
            get { return new DataRefElement() { DataRef = @"sim/joystick/has_joystick", Units = "boolean", Description = "What kind of control device is connected x-pilot 640  10/19/06 0 = Yoke only, g430 = 0, pro = 0 (NOT friendly mode)", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement JoystickMouseIsJoystick
        {
            get { return new DataRefElement() { DataRef = @"sim/joystick/mouse_is_joystick", Units = "boolean", Description = "Are the arrow keys acting like a joystick? x-pilot 640  10/19/06 1 = yes (NOT friendly mode)", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement JoystickMouseCanBeJoystick
        {
            get { return new DataRefElement() { DataRef = @"sim/joystick/mouse_can_be_joystick", Units = "boolean", Description = "Can the arrow keys act like a joystick? x-pilot 640  10/19/06 0 = NO", Frequency = DefaultFrequency}; }
        }
        /// <summary>
        /// Each ratio axis appears twice, under a "yoke" path and a "yolk" path, as two separate
        /// properties that each build their own element. Subscribing to one does not fill the
        /// other. A caller tracking one axis must pick one spelling and keep using it.
        /// </summary>
        public static DataRefElement JoystickYokePitchRatio
        {
            get { return new DataRefElement() { DataRef = @"sim/joystick/yoke_pitch_ratio", Units = "", Description = "Pitch and Roll (or yoke) joystick settings.", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement JoystickYolkPitchRatio
        {
            get { return new DataRefElement() { DataRef = @"sim/joystick/yolk_pitch_ratio", Units = "", Description = "Pitch and Roll (or yoke) joystick settings.", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement JoystickYokeRollRatio
        {
            get { return new DataRefElement() { DataRef = @"sim/joystick/yoke_roll_ratio", Units = "", Description = "Pitch and Roll (or yoke) joystick settings.", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement JoystickYolkRollRatio
        {
            get { return new DataRefElement() { DataRef = @"sim/joystick/yolk_roll_ratio", Units = "", Description = "Pitch and Roll (or yoke) joystick settings.", Frequency = DefaultFrequency}; }
        }
        /// <summary>
        /// yoke_heading_ratio carries a yaw/heading Description, whereas its yolk_heading_ratio
        /// twin below reuses the pitch-and-roll text. The paired entries therefore match on the
        /// axis named in the path, not in the Description.
        /// </summary>
        public static DataRefElement JoystickYokeHeadingRatio
        {
            get { return new DataRefElement() { DataRef = @"sim/joystick/yoke_heading_ratio", Units = "", Description = "Yaw  or heading joystick setting", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement JoystickYolkHeadingRatio
        {
            get { return new DataRefElement() { DataRef = @"sim/joystick/yolk_heading_ratio", Units = "", Description = "Pitch and Roll (or yoke) joystick settings.", Frequency = DefaultFrequency}; }
        }
        /// <summary>
        /// From here on, most joystick entries have an empty Units string, and the percent entries
        /// further down give "percent". Code that shows a unit label next to a value gets nothing
        /// for these ratio entries.
        /// </summary>
        public static DataRefElement JoystickArtstabPitchRatio
        {
            get { return new DataRefElement() { DataRef = @"sim/joystick/artstab_pitch_ratio", Units = "", Description = "Artstab joystick settings", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement JoystickArtstabRollRatio
        {
            get { return new DataRefElement() { DataRef = @"sim/joystick/artstab_roll_ratio", Units = "", Description = "Artstab joystick settings", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement JoystickArtstabHeadingRatio
        {
            get { return new DataRefElement() { DataRef = @"sim/joystick/artstab_heading_ratio", Units = "", Description = "Artstab joystick settings", Frequency = DefaultFrequency}; }
        }
        /// <summary>
        /// The servo ratio entries follow the same pitch/roll/heading triple as the artstab and
        /// yoke groups above. They are distinguished from those groups only by the prefix in the
        /// path.
        /// </summary>
        public static DataRefElement JoystickServoPitchRatio
        {
            get { return new DataRefElement() { DataRef = @"sim/joystick/servo_pitch_ratio", Units = "", Description = "Servo/autopilot joystick settings", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement JoystickServoRollRatio
        {
            get { return new DataRefElement() { DataRef = @"sim/joystick/servo_roll_ratio", Units = "", Description = "Servo/autopilot joystick settings", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement JoystickServoHeadingRatio
        {
            get { return new DataRefElement() { DataRef = @"sim/joystick/servo_heading_ratio", Units = "", Description = "Servo/autopilot joystick settings", Frequency = DefaultFrequency}; }
        }
        /// <summary>
        /// The FC entries use a different naming form from the other triples here: the path ends in
        /// FC_hdng, FC_ptch and FC_roll, with short axis names and an upper-case prefix. DataRef
        /// strings are matched exactly as written, so these spellings have to be kept as they are.
        /// </summary>
        public static DataRefElement JoystickFCHdng
        {
            get { return new DataRefElement() { DataRef = @"sim/joystick/FC_hdng", Units = "", Description = "Fully computed joystick settings for pitch/roll/hdng", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement JoystickFCPtch
        {
            get { return new DataRefElement() { DataRef = @"sim/joystick/FC_ptch", Units = "", Description = "Fully computed joystick settings for pitch/roll/hdng", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement JoystickFCRoll
        {
            get { return new DataRefElement() { DataRef = @"sim/joystick/FC_roll", Units = "", Description = "Fully computed joystick settings for pitch/roll/hdng", Frequency = DefaultFrequency}; }
        }
        /// <summary>
        /// Units is "percent", but the Description says the same 20% may be written either as 0.2
        /// or as 20. No scaling is applied anywhere in this class, so a raw Value of 0.2 and one of
        /// 20 are stored as they arrive. Any normalising to a single scale has to happen where
        /// Value is read.
        /// </summary>
        public static DataRefElement JoystickJoystickPitchNullzone
        {
            get { return new DataRefElement() { DataRef = @"sim/joystick/joystick_pitch_nullzone", Units = "percent", Description = "Nullzone, as a percent of total range (0.2 = 20%, 20 = 20%).", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement JoystickJoystickRollNullzone
        {
            get { return new DataRefElement() { DataRef = @"sim/joystick/joystick_roll_nullzone", Units = "percent", Description = "Nullzone, as a percent of total range (0.2 = 20%, 20 = 20%).", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement JoystickJoystickHeadingNullzone
        {
            get { return new DataRefElement() { DataRef = @"sim/joystick/joystick_heading_nullzone", Units = "percent", Description = "Nullzone, as a percent of total range (0.2 = 20%, 20 = 20%).", Frequency = DefaultFrequency}; }
        }
        /// <summary>
        /// The center entries are "percent" values for the assumed rest point of each axis, in
        /// pitch, roll and heading order, matching the nullzone triple above. Each is an
        /// independent element with its own Value sentinel.
        /// </summary>
        public static DataRefElement JoystickJoystickPitchCenter
        {
            get { return new DataRefElement() { DataRef = @"sim/joystick/joystick_pitch_center", Units = "percent", Description = "The center point the joystick is assumed to have. Can be modified by the hi-low filter.", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement JoystickJoystickRollCenter
        {
            get { return new DataRefElement() { DataRef = @"sim/joystick/joystick_roll_center", Units = "percent", Description = "The center point the joystick is assumed to have. Can be modified by the hi-low filter.", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement JoystickJoystickHeadingCenter
        {
            get { return new DataRefElement() { DataRef = @"sim/joystick/joystick_heading_center", Units = "percent", Description = "The center point the joystick is assumed to have. Can be modified by the hi-low filter.", Frequency = DefaultFrequency}; }
        }
        /// <summary>
        /// The augment triple follows the same axis order and units as the center triple. Its
        /// Description mentions that the value can be written. This property only supplies the
        /// path, units and rate, so it performs no writing itself.
        /// </summary>
        public static DataRefElement JoystickJoystickPitchAugment
        {
            get { return new DataRefElement() { DataRef = @"sim/joystick/joystick_pitch_augment", Units = "percent", Description = "How much the joystick is augmented by AP   Cyclic Disconnect. Also writable for AP modification via plugins.", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement JoystickJoystickRollAugment
        {
            get { return new DataRefElement() { DataRef = @"sim/joystick/joystick_roll_augment", Units = "percent", Description = "How much the joystick is augmented by AP   Cyclic Disconnect. Also writable for AP modification via plugins.", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement JoystickJoystickHeadingAugment
        {
            get { return new DataRefElement() { DataRef = @"sim/joystick/joystick_heading_augment", Units = "percent", Description = "How much the joystick is augmented by AP   Cyclic Disconnect. Also writable for AP modification via plugins.", Frequency = DefaultFrequency}; }
        }
        /// <summary>
        /// Only the pitch sensitivity entry appears in this part of the class. Like every getter
        /// here, it returns a new element with Units "percent" and the current DefaultFrequency
        /// each time it is read.
        /// </summary>
        public static DataRefElement JoystickJoystickPitchSensitivity
        {
            get { return new DataRefElement() { DataRef = @"sim/joystick/joystick_pitch_sensitivity", Units = "percent", Description = "How much the joystick should be modified by the hi-low filter as it is displaced from its center point.", Frequency = DefaultFrequency}; }
        }
    }
}
