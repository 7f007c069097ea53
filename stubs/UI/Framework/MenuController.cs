// Stand-in for the platform's menu controller (Torrimex.Obdatra.UI): builds an application's menus and
// dialog menus from its menu definitions file (Menus.xml beside the program) and binds each button and
// scroller to the controller's handler at the position the definition names.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Torrimex.Obdatra.Common.UI;

namespace Torrimex.Obdatra.UI
{
    /// <summary>
    /// The application menus a controller can ask for.
    /// </summary>
    public enum ApplicationMenu
    {
        ENTERTAINMENT,
        Entertainment_CDPlayer,
        HardDiscMusic,
        HardDiscVideo
    }

    /// <summary>
    /// The dialog menus a controller can ask for.
    /// </summary>
    public enum ApplicationDialogMenu
    {
        SelectDriveDropdown,
        MaintainPlaylist,
        SelectPlaylist,
        EditMusicFile,
        ChooseImage,
        MusicPortableDrive,
        MsMusicSelectDrives,
        MsMusicVideoEdit,
        HardDvdCopyFromPortable
    }

    /// <summary>
    /// Builds menus from the menu definitions file. Each Button, Scroller and Label of a definition
    /// becomes a control of its panel; a Slot (and a scroller's CloseSlot) is the position in the
    /// handler list passed to GetMenu of the handler bound to it.
    /// </summary>
    public class MenuController
    {
        #region Fields

        private const string MenuFileName = "Menus.xml";

        private readonly XmlDocument _definitions = new XmlDocument();

        #endregion

        #region Constructor

        /// <summary>
        /// Reads the menu definitions file from the program's folder.
        /// </summary>
        public MenuController()
        {
            _definitions.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, MenuFileName));
        }

        #endregion

        #region Methods

        /// <summary>
        /// The application menu, its buttons bound to the handlers of the list by position.
        /// </summary>
        public NavMenu GetMenu(ApplicationMenu menu, ArrayList delegates)
        {
            return BuildMenu("Menu", menu.ToString(), menu.ToString(), delegates);
        }

        /// <summary>
        /// The menu of the dialog with that key, its buttons bound to the handlers of the list by
        /// position.
        /// </summary>
        public NavMenu GetMenu(ApplicationDialogMenu menu, ArrayList delegates, string dialogKey)
        {
            return BuildMenu("DialogMenu", menu.ToString(), dialogKey, delegates);
        }

        private NavMenu BuildMenu(string elementName, string id, string menuName, ArrayList delegates)
        {
            XmlElement definition = (XmlElement)_definitions.DocumentElement.SelectSingleNode(elementName + "[@Id='" + id + "']");
            NavMenu navMenu = new NavMenu(menuName);
            string firstPanel = null;
            foreach (XmlElement panelDefinition in definition.SelectNodes("Panel"))
            {
                NavMenuPanel panel = new NavMenuPanel(panelDefinition.GetAttribute("Name"));
                foreach (XmlNode node in panelDefinition.ChildNodes)
                {
                    XmlElement item = node as XmlElement;
                    if (item != null)
                    {
                        panel.AddItem(BuildItem(item, delegates));
                    }
                }
                navMenu.AddPanel(panel);
                if (firstPanel == null)
                {
                    firstPanel = panel.Name;
                }
            }

            if (firstPanel != null)
            {
                navMenu.SetCurrentPanel(firstPanel);
            }
            return navMenu;
        }

        private static Control BuildItem(XmlElement item, ArrayList delegates)
        {
            string name = item.GetAttribute("Name");
            switch (item.Name)
            {
                case "Button":
                    List<MultiButtonChild> children = new List<MultiButtonChild>();
                    foreach (XmlElement choice in item.SelectNodes("Choice"))
                    {
                        children.Add(new MultiButtonChild(choice.GetAttribute("DomainData")));
                    }
                    int selected = item.HasAttribute("Selected") ? int.Parse(item.GetAttribute("Selected"), CultureInfo.InvariantCulture) : 0;
                    return new MultiButton(name, item.GetAttribute("Text"), children, selected,
                        (MultiChangedEventHandler)Handler(item, "Slot", delegates));

                case "Scroller":
                    return new NavScroller(name,
                        (ScrollerValueChangedDelegate)Handler(item, "Slot", delegates),
                        (ScrollerValueChangedCloseDelegate)Handler(item, "CloseSlot", delegates));

                case "Label":
                    Label label = new Label();
                    label.Name = name;
                    label.Text = item.GetAttribute("Text");
                    label.Height = 96;
                    return label;

                default:
                    throw new ArgumentException("Unknown menu item " + item.Name + " in " + MenuFileName);
            }
        }

        /// <summary>
        /// The handler at the position the attribute names; no attribute: none.
        /// </summary>
        private static Delegate Handler(XmlElement item, string slotAttribute, ArrayList delegates)
        {
            if (!item.HasAttribute(slotAttribute))
            {
                return null;
            }
            return (Delegate)delegates[int.Parse(item.GetAttribute(slotAttribute), CultureInfo.InvariantCulture)];
        }

        #endregion
    }
}
