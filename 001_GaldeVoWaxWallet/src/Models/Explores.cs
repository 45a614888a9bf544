/*
 * Plain holder of a name, description, image and title.
 */
namespace GaldeVo.WaxWallet.Models
{
    public class Explores
    {
        public string Name { get; set; }
        public string Desc { get; set; }
        public string Image { get; set; }
        public string Title { get; set; }
    }
}
