/*
 * Holds a list of country dial codes and exposes a filtered view of it driven by search text. It
 * raises change notifications so a bound view reloads the list whenever the full list or the
 * search text changes.
 */
using FaxWorkerService;
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace GeneralUI.ViewModels
{
    public class CountryCodeViewModel : INotifyPropertyChanged
    {
        List<CountryCodeData> _allCountryCodes = new List<CountryCodeData>();
        /// <summary>
        /// Replacing the list raises a change for CountryCodes rather than for this property, so
        /// the view re-reads the filtered list.
        /// </summary>
        public List<FaxWorkerService.CountryCodeData> allCountryCodes
        {
            get { return _allCountryCodes; }
            set
            {
                _allCountryCodes = value;
                OnPropertyChanged("CountryCodes");

            }
        }


        List<CountryCodeData> filterList = new List<CountryCodeData>();
        public IList<CountryCodeData> CountryCodes
        {
            // The list is rebuilt on every read. Name and DisplayName are lowered before matching,
            // while Prefix is matched as stored against the lowered text. So "ger" finds a Name of
            // "Germany", and "49" finds a Prefix of "+49".
            get
            {
                if ((SearchCountry == null) || (SearchCountry == ""))
                {
                    /* no filter*/
                    filterList = allCountryCodes;
                }
                else
                {
                    filterList = allCountryCodes.Where(v => (v.Name.ToLower().Contains(SearchCountry.ToLower()) || v.Prefix.Contains(SearchCountry.ToLower()) || v.DisplayName.ToLower().Contains(SearchCountry.ToLower()))).ToList();
                }

                return filterList;

            }
        }

        private string Search = "";
        public string SearchCountry
        {
            get { return Search; }
            set
            {
                Search = value;

                filterList = allCountryCodes.Where(v => v.Name.ToLower().Contains(SearchCountry.ToLower())).ToList();
                OnPropertyChanged("SearchCountry");
                OnPropertyChanged("CountryCodes");
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        }

        public CountryCodeData SelectedItem { get; set; }
    }
}
