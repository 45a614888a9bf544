/*
 * Defines the shapes AtomicAssets API results are read into: a generic success-and-data wrapper,
 * an asset record with its media fields, and URLs derived from that media. Setting Data or Name on
 * an asset raises PropertyChanged so bound views refresh.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace GaldeVo.WaxWallet.NFT.AtomicAssets.Dtos
{
    public class AtomicAssetsApiResult<T>
    {
        public bool Success { get; set; }
        public T Data { get; set; }
    }
    public class AssetDto : INotifyPropertyChanged
    {
        public string Contract { get; set; }
        public long Asset_Id { get; set; }
        public string Owner { get; set; }
        public bool Is_Transferable { get; set; }
        public bool Is_Burnable { get; set; }
        public AssetDataDto data { get; set; }
        /// <summary>
        /// Writes store into the lowercase data property. ImgUrl is announced as changed too
        /// because it is computed from Data. Assigning data directly raises neither notification.
        /// </summary>
        public AssetDataDto Data {
            get { return data; }
            set {
                data = value;
                this.RaisePropertyChanged("Data");
                this.RaisePropertyChanged("ImgUrl"); }
        }

        public  string name { get; set; }

        public string Name
        {
            get { return name; }
            set { name = value;
                this.RaisePropertyChanged("Name"); }
        }

        public string ImgUrl
        {
            get
            {
                // Video assets get an empty image URL. If Data or Img is null, string.Format puts
                // an empty string in the placeholder.
                if (!IsVideo)
                    return string.Format(GaldeVo.WaxWallet.Helpers.Settings.IpfsAssetsUrl, Data?.Img);
                else
                    return "";
            }
        }

        public string VideoUrl
        {
            get
            {
               return string.Format(GaldeVo.WaxWallet.Helpers.Settings.IpfsAssetsUrl, Data?.Video);
            }
        }

        public bool IsVideo
        {
            get
            {
                // Null Data or an empty Video gives false.
                return !string.IsNullOrEmpty(Data?.Video);
            }
        }

        public virtual event PropertyChangedEventHandler PropertyChanged;
        public virtual void RaisePropertyChanged(string propName)
        {
            // An event with no subscribers is null, so it is checked before being invoked.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

    }
    public class AssetDataDto
    {
        public string Name { get; set; }
        public string Img { get; set; }
        public string Video { get; set; }
    }

}
