/*
 * Holds a driver's details and builds an HTML anchor showing the name and phones that opens the
 * driver edit page through $.facebox.
 */
using System;
using System.Net;

namespace _torveRen.Common.Data.Device
{
    public class DriverData
    {
        public string Id { get; set; }
        public string UserId { get; set; }
        public string Name { get; set; }
        public string CostCenter { get; set; }
        public string Telephone { get; set; }
        public string TelephoneHome { get; set; }
        public bool Active { get; set; }
        public bool HasIdentification { get; set; }

        public DateTime? LastMetric { get; set; }

        public string Link
        {
            get
            {
                var title = Name;

                // Title is Name followed by whichever phones are set: with both it reads "Name -
                // Telephone / TelephoneHome", with one just "Name - phone".
                if (!string.IsNullOrEmpty(Telephone) && !string.IsNullOrEmpty(TelephoneHome))
                {
                    title = $"{title} - {Telephone} / {TelephoneHome}";

                }
                else if (!string.IsNullOrEmpty(Telephone))
                {

                    title = $"{title} - {Telephone}";
                }
                else if (!string.IsNullOrEmpty(TelephoneHome))
                {
                    title = $"{title} - {TelephoneHome}";
                }

                var style = "";
                var userIdMonitriipLabsPlus = "5e418c3fc176021688771618";
                // Only this one hard-coded user id gets a 9px font; any other UserId leaves the
                // style attribute empty.
                if (UserId == userIdMonitriipLabsPlus)
                {
                    style = "font-size: 9px;";
                }

                // The title is HTML-encoded once and reused in both the attribute and the link
                // text; a null Id becomes an empty path segment.
                var encodedTitle = WebUtility.HtmlEncode(title);
                var encodedId = Uri.EscapeDataString(Id ?? string.Empty);

                // Doubled braces are literal braces of the JavaScript object passed to $.facebox.
                return $"<a href=\"#\" title=\"{encodedTitle}\" style=\"{style}\" onclick=\"$.facebox({{ajax:'/tracking/driver/edit/{encodedId}'}})\">{encodedTitle}</a>";
            }
        }
    }
}
