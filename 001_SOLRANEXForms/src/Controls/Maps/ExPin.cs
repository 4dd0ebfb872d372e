/*
 * Settable data holder for a name, details and an image URL; the constructor sets name and
 * details.
 */
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace SOLRANEX.Forms.Controls.Maps
{
    public class ExPin
    {
        public ExPin(string name, string details, double latitude, double longitude)
        {
            this.Name = name;
            this.Details = details;
        }

        public string Name { get; set; }
        public string Details { get; set; }
        public string ImageUrl { get; set; }
    }
}
