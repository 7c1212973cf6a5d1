/*
 * Defines a family of settings list items that share a Title, a type string cType and an optional
 * Tag. Each subclass constructor fills only the fields it needs and sets cType to the exact name
 * of its own class. Code holding a mixed list of base records can therefore tell the kinds apart
 * by that string. The records only store the values passed in, except the watched-folder record,
 * which copies dictionary values into an observable collection.
 */
using System;
using System.Collections.Generic;

namespace GeneralUI.ViewModels
{
    /// <summary>
    /// Title and cType have no defaults, so cType is set only by the subclass constructors. Tag
    /// stays null unless a constructor that takes a tag is used.
    /// </summary>
    public class settingFaxGroupItemBaseRecord
    {
        public String Title { get; set; }

        public String cType { get; set; }

        public String? Tag { get; set; } = null;
    }

    public class settingFaxGroupItemHeaderRecord : settingFaxGroupItemBaseRecord
    {
        public settingFaxGroupItemHeaderRecord(String title)
        {
            Title = title;
            // A header takes only a title, so its Tag stays null and it has no Content.
            cType = "settingFaxGroupItemHeaderRecord";
        }
    }

    public class settingFaxGroupItemContentRecord : settingFaxGroupItemBaseRecord
    {
        public String? Content { get; set; }
        /// <summary>
        /// Leaves Tag null. The three-argument overload below does the same but also stores a tag.
        /// </summary>
        public settingFaxGroupItemContentRecord(String name, String value)
        {
            cType = "settingFaxGroupItemContentRecord";
            Title = name;
            Content = value;
        }

        public settingFaxGroupItemContentRecord(String name, String value, String tag)
        {
            cType = "settingFaxGroupItemContentRecord";
            Title = name;
            Content = value;
            Tag = tag;
        }
    }

    /// <summary>
    /// Has the same fields and constructors as the content record and differs only in the cType
    /// string it sets.
    /// </summary>
    public class settingFaxGroupItemDeleteAccount : settingFaxGroupItemBaseRecord
    {
        public String? Content { get; set; }
        public settingFaxGroupItemDeleteAccount(String name, String value)
        {
            cType = "settingFaxGroupItemDeleteAccount";
            Title = name;
            Content = value;
        }

        public settingFaxGroupItemDeleteAccount(String name, String value, String tag)
        {
            cType = "settingFaxGroupItemDeleteAccount";
            Title = name;
            Content = value;
            Tag = tag;
        }
    }

    public class settingFaxGroupItemInputContentRecord : settingFaxGroupItemBaseRecord
    {
        public String? SubTitle { get; set; }
        public String? Content { get; set; }

        public String? Content2 { get; set; }
        /// <summary>
        /// Stores two separate values, Content and Content2, alongside the subtitle. Tag is left
        /// null.
        /// </summary>
        public settingFaxGroupItemInputContentRecord(String title, String subtitle, String value, String value2)
        {
            cType = "settingFaxGroupItemInputContentRecord";
            Title = title;
            SubTitle = subtitle;
            Content = value;
            Content2 = value2;

        }
    }

    public class settingFaxGroupItemInputContentRecordWithIcon : settingFaxGroupItemBaseRecord
    {
        public String Icon { get; set; }
        public String? SubTitle { get; set; }

        /// <summary>
        /// Has no Content field. The icon string and tag are stored as given.
        /// </summary>
        public settingFaxGroupItemInputContentRecordWithIcon(String title, String subtitle, String icon, String tag)
        {
            cType = "settingFaxGroupItemInputContentRecordWithIcon";
            Title = title;
            SubTitle = subtitle;
            Icon = icon;
            Tag = tag;

        }
    }

    /// <summary>
    /// Holds the same fields as the input content record, so only cType tells the two apart.
    /// </summary>
    public class settingFaxGroupItemInputSelectContentRecord : settingFaxGroupItemBaseRecord
    {
        public String? SubTitle { get; set; }
        public String? Content { get; set; }
        public String? Content2 { get; set; }
        public settingFaxGroupItemInputSelectContentRecord(String title, String subtitle, String value, String value2)
        {
            cType = "settingFaxGroupItemInputSelectContentRecord";
            Title = title;
            SubTitle = subtitle;
            Content = value;
            Content2 = value2;
        }
    }

    public class settingFaxGroupItemWatchedFolderRecord : settingFaxGroupItemBaseRecord
    {
        public System.Collections.ObjectModel.ObservableCollection<string> watchedFolderCollection { get; set; }
        /// <summary>
        /// Copies only the dictionary values, in the dictionary's enumeration order, and drops the
        /// keys. An empty dictionary gives an empty collection. The collection is filled once here,
        /// so later changes to the dictionary do not show up in it.
        /// </summary>
        public settingFaxGroupItemWatchedFolderRecord(String title, Dictionary<String, String> watchedFolder)
        {
            cType = "settingFaxGroupItemWatchedFolderRecord";
            Title = title;
            watchedFolderCollection = new System.Collections.ObjectModel.ObservableCollection<string>();
            foreach (KeyValuePair<string, string> kv in watchedFolder)
            {
                watchedFolderCollection.Add(kv.Value);
            }
        }
    }

    public class settingFaxGroupItemChannelDescriptionRecord : settingFaxGroupItemBaseRecord
    {
        public String StartText { get; set; }
        public String HyperText { get; set; }
        public String EndText { get; set; }
        public settingFaxGroupItemChannelDescriptionRecord(String startText, String hyperText, String endText)
        {
            // Set to an empty string rather than left null, since this constructor takes no title.
            // Tag stays null.
            Title = "";
            StartText = startText;
            HyperText = hyperText;
            EndText = endText;
            cType = "settingFaxGroupItemChannelDescriptionRecord";
        }
    }
}
