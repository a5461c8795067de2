/*
 * Turns content into A4 PDFs and returns each one as a MemoryStream positioned at its start.
 * Convert and Create lay out HTML with iTextSharp's HtmlWorker, and ImageToPdf places a single
 * scaled image. The three FromUrl methods render a web page, either through a remote conversion
 * service over HTTP or through a local headless Chromium driven by PuppeteerSharp. The iTextSharp
 * methods share one sequence: open the document, add elements, set CloseStream to false, close the
 * document and writer, then rewind the stream. Convert uses AllIndexesOf to find the line-break
 * tags it rewrites before parsing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using _torveRen.Common.Domain;
using iTextSharp.text;
using iTextSharp.text.pdf;
using iTextSharp.text.html.simpleparser;
using Newtonsoft.Json;
using RestSharp;
using System.Net.Http;
using System.Text;
using PuppeteerSharp;
using PuppeteerSharp.Media;

namespace _torveRen.Common.Pdf
{
    public class Basic
    {
        /// <summary>
        /// Lays out the HTML on A4 with margins of 10, 10, 5 and 25 points (left, right, top,
        /// bottom). Every parsed paragraph is justified, with leading equal to one times its font
        /// size.
        /// </summary>
        public static MemoryStream Convert(string htmlText)
        {
            var memoryStream = new MemoryStream();
            var document = new iTextSharp.text.Document(PageSize.A4, 10f, 10f, 5f, 25f);
            var writer = PdfWriter.GetInstance(document, memoryStream);

            document.Open();

            var text = string.Empty;
            foreach (var character in htmlText)
            {
                // Characters at or above 127 become numeric entities such as "&#233;", so only
                // ASCII text reaches the parser.
                if (character < 127)
                    text += character;
                else
                    text += $"&#{(int)character};";
            }

            // Example: "a<br>b<br/>" gives indexes 1 and 6. The first "<br" finds ">" at 4 and
            // becomes "a<br/>b<br/>" with inserted = 1. The second is looked up at 6 + 1 = 7,
            // finds ">" at 11 after a "/", and is skipped.
            var breakLineIndexes = AllIndexesOf(text, "<br");
            var inserted = 0;
            for (var i = 0; i < breakLineIndexes.Count; i++)
            {
                // Each "/" inserted so far moves the index taken from the original text right by
                // one.
                var breakLineIndex = breakLineIndexes[i] + inserted;
                // Turning each "<br>" into "<br/>" makes the markup well-formed for the parser. A
                // tag already self-closed ("<br/>", "<br />") is left as it is.
                breakLineIndex = text.IndexOf(">", breakLineIndex, StringComparison.Ordinal);
                if (text[breakLineIndex - 1] == '/')
                    continue;
                text = text.Insert(breakLineIndex, "/");
                inserted++;
            }

            // No stylesheet is passed here, unlike Create, which sets a body font and size.
            var elements = HtmlWorker.ParseToList(new StringReader(text), null);
            foreach (var element in elements)
            {
                if (element is Paragraph paragraph)
                {
                    paragraph.Alignment = Element.ALIGN_JUSTIFIED;
                    paragraph.SetLeading(0f, 1f);
                }

                document.Add(element);
            }

            // With CloseStream false, closing the writer leaves the MemoryStream open, so it can
            // be rewound and handed to the caller, who then owns it.
            writer.CloseStream = false;
            document.Close();
            writer.Close();

            memoryStream.Position = 0;
            return memoryStream;
        }

        /// <summary>
        /// Collects the start of each non-overlapping match, resuming the search just past the
        /// previous one. For example, "aaaa" searched for "aa" gives 0 and 2, not 1. A null or
        /// empty value yields an empty list.
        /// </summary>
        public static List<int> AllIndexesOf(string str, string value)
        {
            if (string.IsNullOrEmpty(value))
                return new List<int>();
            
            var indexes = new List<int>();
            for (int index = 0;; index += value.Length)
            {
                index = str.IndexOf(value, index);
                if (index == -1)
                    return indexes;
                indexes.Add(index);
            }
        }

        /// <summary>
        /// Each string in html starts on a new page, except the first. The Events object set as the
        /// writer's page event gets the company, title, document number and revision.
        /// </summary>
        public static MemoryStream Create(Company company, string headerTitle, List<string> html, string docNumber = null, EventsRevision revision = null)
        {
            var memoryStream = new MemoryStream();
            var document = new iTextSharp.text.Document(PageSize.A4, 60f, 60f, 120f, 60f);
            var writer = PdfWriter.GetInstance(document, memoryStream);
            writer.PageEvent = new Events(company, headerTitle, docNumber, revision, null);

            // Every fragment is parsed with body text at 12 pt Helvetica.
            var styles = new StyleSheet();
            styles.LoadTagStyle("body", "size", "12pt");
            styles.LoadTagStyle("body", "font", "HELVETICA");

            document.Open();
            for (var i = 0; i < html.Count; i++)
            {
                var elements = HtmlWorker.ParseToList(new StringReader(html[i]), styles);
                if (i > 0)
                    document.NewPage();

                foreach (var element in elements)
                {
                    if (element is PdfPTable table)
                    {
                        // Only the first non-null cell in the whole table with a colspan above one
                        // is shaded grey, and every other cell is white. Tables with a single row
                        // get no explicit black border.
                        var first = true;
                        var hasBorder = table.Rows.Count > 1;
                        table.DefaultCell.VerticalAlignment = Element.ALIGN_TOP;
                        foreach (var row in table.Rows)
                            foreach (var cell in row.GetCells())
                                if (cell != null)
                                {
                                    if (first && cell.Colspan > 1)
                                    {
                                        cell.BackgroundColor = BaseColor.Gray;
                                        first = false;
                                    }
                                    else
                                        cell.BackgroundColor = BaseColor.White;
                                    
                                    cell.VerticalAlignment = Element.ALIGN_TOP;
                                    cell.PaddingLeft = 5f;
                                    cell.PaddingRight = 5f;
                                    if (hasBorder)
                                    {
                                        cell.BorderColor = BaseColor.Black;
                                        cell.BorderWidth = 1f;
                                    }
                                }
                    }
                    
                    // Lists are indented 60 points and added here. The continue stops them from
                    // being added a second time below.
                    if (element is iTextSharp.text.List list)
                    {
                        list.IndentationLeft = 60f;
                        document.Add(list);
                        continue;
                    }
                    
                    document.Add(element);
                }
                
            }
            // As in Convert, the stream stays open for the caller after the writer closes.
            writer.CloseStream = false;
            document.Close();
            writer.Close();

            memoryStream.Position = 0;
            return memoryStream;
        }

        public static MemoryStream ImageToPdf(string headerTitle, MemoryStream image)
        {
            var memoryStream = new MemoryStream();
            var document = new iTextSharp.text.Document(PageSize.A4, 60f, 60f, 120f, 60f);
            var writer = PdfWriter.GetInstance(document, memoryStream);
            document.Open();
            
            var img = iTextSharp.text.Image.GetInstance(image);
            // Scales the image to a width of 530 points. For example, an image 1060 units wide
            // gives a scale of 0.5 and ScalePercent(50).
            var scale = 530 / img.Width;
            img.ScalePercent(scale * 100);
            document.Add(img);
            
            writer.CloseStream = false;
            document.Close();
            writer.Close();

            memoryStream.Position = 0;
            return memoryStream;
        }

        /// <summary>
        /// Posts a JSON body of string values to the remote service: sandbox flag, a 10000 ms
        /// delay, format, zoom, margin and source URL. It authenticates with a Basic header built
        /// from the credential followed by a colon. The whole response body is read into memory.
        /// </summary>
        public static async Task<MemoryStream> FromUrlNorvelix(string url, bool isTest = false, string format = "", string zoom = "0.6", string margin = "null null null null")
        {
            MemoryStream result;
            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", System.Convert.ToBase64String(Encoding.ASCII.GetBytes("YOUR_PDFSHIFT_API_KEY:")));
                var content = new StringContent(JsonConvert.SerializeObject(new Dictionary<string, string>()
                {
                    { "sandbox", isTest ? "true" : "false" },
                    { "delay", "10000" },
                    { "format", format },
                    { "zoom", zoom },
                    { "margin", margin },
                    { "source", url }
                }));
                
                // On failure, the service's response body becomes the exception message, so an
                // error body is never returned as if it were a PDF.
                var response = await client.PostAsync("https://api.pdfshift.io/v2/convert/", content);
                if (!response.IsSuccessStatusCode)
                    throw new Exception(await response.Content.ReadAsStringAsync());
                result = new MemoryStream(await response.Content.ReadAsByteArrayAsync());
            }

            result.Position = 0;
            return result;
        }

        /// <summary>
        /// Makes a blocking RestSharp call to the service's newer endpoint. The JSON body holds the
        /// URL, a numeric 10000 ms delay and a zoom that defaults to 0.6. A failed response throws
        /// with the response content as its message.
        /// </summary>
        public static MemoryStream FromUrl(string url, double? zoom = null)
        {
            var client = new RestClient(new RestClientOptions("https://api.pdfshift.io/v3/convert/pdf")
            {
                Authenticator = new RestSharp.Authenticators.HttpBasicAuthenticator("api", "YOUR_PDFSHIFT_API_KEY")
            });
            
            var request = new RestRequest();
            request.Method = Method.Post;
            
            var body = new
            {
                source = url,
                delay = 10000,
                zoom = zoom ?? 0.6
            };
            
            request.AddJsonBody(body);
            var response = client.Execute(request);
            
            if(!response.IsSuccessful)
                throw new Exception(response.Content);
            
            return new MemoryStream(response.RawBytes);
        }
        
        /// <summary>
        /// Renders the page locally, not through the remote service. It launches headless Chromium
        /// from one of two fixed paths, preferring chromium-browser when that file exists, with the
        /// sandbox flags turned off. The PDF is printed on A4 with backgrounds, scaled by zoom (0.6
        /// by default).
        /// </summary>
        public static async Task<MemoryStream> FromUrlNew(string url, double? zoom = null)
        {
            var options = new LaunchOptions
            {
                Headless = true,
                ExecutablePath = File.Exists("/usr/bin/chromium-browser") ? "/usr/bin/chromium-browser" : "/usr/bin/chromium",
                Args = new[] { "--no-sandbox", "--disable-setuid-sandbox" }
            };
            
            // The await using declaration disposes the browser even if navigation or printing
            // throws.
            await using var browser = await Puppeteer.LaunchAsync(options);
            
            var page = await browser.NewPageAsync();
            
            // Navigation waits until there are no network connections, for up to 60 seconds.
            await page.GoToAsync(url, new NavigationOptions
            {
                WaitUntil = [ WaitUntilNavigation.Networkidle0 ],
                Timeout = 60000
            });
            
            // A further fixed 10-second wait follows, matching the 10000 ms delay the other two
            // methods send to the service.
            await Task.Delay(10000);
            
            // The !important rule overrides the page's own fonts, so every element prints in
            // Helvetica.
            await page.AddStyleTagAsync(new AddTagOptions
            {
                Content = @"body, * { font-family: 'Helvetica', sans-serif !important; }"
            });

            var pdf = await page.PdfDataAsync(new PdfOptions
            {
                Format = PaperFormat.A4,
                PrintBackground = true,
                Scale = (decimal)(zoom ?? 0.6)
            });

            await browser.CloseAsync();
            
            return new MemoryStream(pdf);
        }
    }
}
