/*
 * Builds the fixed, translated string lists that popup menus bind to, one list per menu variant.
 * The constructor creates empty lists, gets the platform translator through the Xamarin.Forms
 * DependencyService, then fills each list through its property; afterwards the properties expose
 * or replace those lists.
 */
using GaldeVo.WaxWallet.Helpers;
using GaldeVo.WaxWallet.ViewModels.Core;
using System.Collections.Generic;
using Xamarin.Forms;

namespace GaldeVo.WaxWallet.ViewModels
{
    public class PopupMenuViewModel : BaseViewModel
    {
        ITranslator translator;
        IList<string> _ClearAppItems;
        IList<string> _ExploreItems;
        IList<string> _HomeItems;
        IList<string> _KeyManagementPrivateVisible;
        IList<string> _KeyManagementPrivateHiden;
        IList<string> _LanguagesWithoutArabicList;
        IList<string> _LanguagesWithoutEnglishList;

        public PopupMenuViewModel(Page page) : base(page)
        {
            // The lists must exist before the Add calls below reach them through the properties;
            // running those calls first would throw a NullReferenceException.
            _ClearAppItems = new List<string>();
            _ExploreItems = new List<string>();
            _HomeItems = new List<string>();
            _KeyManagementPrivateVisible = new List<string>();
            _KeyManagementPrivateHiden = new List<string>();
            _LanguagesWithoutArabicList = new List<string>();
            _LanguagesWithoutEnglishList = new List<string>();

            // Resolved once per instance, so every entry is translated only at construction and
            // does not follow a later language change.
            translator = DependencyService.Get<ITranslator>();

            ExploreItems.Add(translator.Translate("Recent"));

            HomeItems.Add(translator.Translate("Recent_M"));

            ClearAppItems.Add(translator.Translate("Clear_App"));

            // Both key management lists hold three entries in the same order; only the middle one
            // differs, with "delete" here against "HideKey" in the visible list.
            KeyManagementPrivateHiden.Add(translator.Translate("GaldeVo"));
            KeyManagementPrivateHiden.Add(translator.Translate("delete"));
            KeyManagementPrivateHiden.Add(translator.Translate("removeAccountQuestion"));

            KeyManagementPrivateVisible.Add(translator.Translate("GaldeVo"));
            KeyManagementPrivateVisible.Add(translator.Translate("HideKey"));
            KeyManagementPrivateVisible.Add(translator.Translate("removeAccountQuestion"));

            // Each language list holds exactly one translated entry.
            LanguagesWithoutArabicList.Add(translator.Translate("ENGLISH"));

            LanguagesWithoutEnglishList.Add(translator.Translate("ARABIC"));
        }

        /// <summary>
        /// Setters replace the whole list reference and raise no change notification in this class;
        /// adding through a getter changes the list the constructor filled.
        /// </summary>
        public IList<string> ClearAppItems { get => _ClearAppItems; set => _ClearAppItems = value; }
        public IList<string> ExploreItems { get => _ExploreItems; set => _ExploreItems = value; }
        public IList<string> HomeItems { get => _HomeItems; set => _HomeItems = value; }
        public IList<string> KeyManagementPrivateVisible { get => _KeyManagementPrivateVisible; set => _KeyManagementPrivateVisible = value; }
        public IList<string> KeyManagementPrivateHiden { get => _KeyManagementPrivateHiden; set => _KeyManagementPrivateHiden = value; }
        public IList<string> LanguagesWithoutArabicList { get => _LanguagesWithoutArabicList; set => _LanguagesWithoutArabicList = value; }
        public IList<string> LanguagesWithoutEnglishList { get => _LanguagesWithoutEnglishList; set => _LanguagesWithoutEnglishList = value; }
    }
}
