/*
 * Builds KML documents in memory with XmlWriter and hands each back as a MemoryStream. Kml writes
 * one pin per tracked position plus a line joining them. KmlOnlyRoute writes pins only for the
 * areas in a KmlResult and draws the positions solely as that line. KmlPoints writes geofence
 * polygons followed by point-of-interest pins. Kml and KmlOnlyRoute share the same StyleMap and
 * two icon styles, which every pin they write references by id. KmlResult and KmlFeature carry the
 * JSON-mapped input, and CreateCircle separately turns a centre and size into a closed ring of
 * coordinates.
 */
using _torveRen.Common.Data.Device;
using _torveRen.Common.Data.General;
using NetTopologySuite.Geometries;
using NetTopologySuite.Utilities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace _torveRen.Common.Maps
{
    public static class GenerateKml
    {
        private const String xmlns = "http://www.opengis.net/kml/2.2/";
        private const String xmlns_gx = "http://www.w3.org/2001/XMLSchema-instance/";
        private const String xmlns_kml = "http://www.opengis.net/kml/2.2";
        private const String xmlns_atom = "http://www.w3.org/2005/Atom/";

        /// <summary>
        /// Icon image written into both icon styles of Kml and KmlOnlyRoute; KmlPoints uses its own
        /// icon.
        /// </summary>
        private const string image = "http://www.gstatic.com/mapspro/images/stock/503-wht-blank_maps.png";
        /// <summary>
        /// Writes the position-history document: header, shared styles, a Folder with one Placemark
        /// per entry of kml.PlaceMark in list order, then one LineString Placemark joining those
        /// same coordinates. The coordinate text for each position is built once and reused for
        /// both its pin and the route.
        /// </summary>
        public static MemoryStream Kml(KmlResult kml)
        {
            var stream = new MemoryStream();
            // Grows by one lon,lat,0 tuple plus a space per position, so the route keeps the list
            // order; with an empty list it stays empty and the LineString gets empty coordinates.
            string routeCoordinates = "";
            // Disposing the writer as the return leaves this block flushes its buffer into the
            // stream; the default writer settings do not close the output, so the returned
            // MemoryStream stays usable.
            using (XmlWriter writer = XmlWriter.Create(stream))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("kml", xmlns_kml);
                // Declares the gx, kml and atom prefixes as namespace attributes on the root
                // element.
                writer.WriteAttributeString("xmlns", "gx", null, xmlns_gx);
                writer.WriteAttributeString("xmlns", "kml", null, xmlns_kml);
                writer.WriteAttributeString("xmlns", "atom", null, xmlns_atom);

                writer.WriteStartElement("Document");
                writer.WriteElementString("name", "Historico de posicoes do veiculo");
                writer.WriteElementString("description", "Posições geradas pela torveRen");
                writer.WriteElementString("open", "1");

                // The pins refer to this StyleMap id, and it switches each pin between the two
                // Style elements below for the normal and highlighted states, so the ids here and
                // in the styles must match.
                writer.WriteStartElement("StyleMap");
                writer.WriteAttributeString("", "id", null, "icon-503-DB4436");
                writer.WriteStartElement("Pair");
                writer.WriteElementString("key", "normal");
                writer.WriteElementString("styleUrl", "#icon-503-DB4436-normal");
                writer.WriteEndElement();
                writer.WriteStartElement("Pair");
                writer.WriteElementString("key", "highlight");
                writer.WriteElementString("styleUrl", "#icon-503-DB4436-highlight");
                writer.WriteEndElement();
                writer.WriteEndElement();

                #region Style
                writer.WriteStartElement("Style");
                writer.WriteAttributeString("", "id", null, "icon-503-DB4436-highlight");
                writer.WriteStartElement("IconStyle");
                writer.WriteElementString("color", "ff3644db");
                writer.WriteElementString("scale", "1.1");
                writer.WriteStartElement("Icon");
                writer.WriteElementString("href", image);
                writer.WriteEndElement();
                // Anchors the icon 16 pixels from its left edge and 32 pixels in from its top
                // edge.
                writer.WriteStartElement("hotSpot");
                writer.WriteAttributeString("", "x", null, "16");
                writer.WriteAttributeString("", "y", null, "32");
                writer.WriteAttributeString("", "xunits", null, "pixels");
                writer.WriteAttributeString("", "yunits", null, "insetPixels");
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteStartElement("LabelStyle");
                writer.WriteElementString("scale", "1.1");
                writer.WriteEndElement();
                writer.WriteEndElement();
                // Normal
                writer.WriteStartElement("Style");
                writer.WriteAttributeString("", "id", null, "icon-503-DB4436-normal");
                writer.WriteStartElement("IconStyle");
                writer.WriteElementString("color", "ff3644db");
                writer.WriteElementString("scale", "1.1");
                writer.WriteStartElement("Icon");
                writer.WriteElementString("href", image);
                writer.WriteEndElement();
                writer.WriteStartElement("hotSpot");
                writer.WriteAttributeString("", "x", null, "16");
                writer.WriteAttributeString("", "y", null, "32");
                writer.WriteAttributeString("", "xunits", null, "pixels");
                writer.WriteAttributeString("", "yunits", null, "insetPixels");
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteStartElement("LabelStyle");
                writer.WriteElementString("scale", "0");
                writer.WriteEndElement();
                writer.WriteEndElement();
                #endregion
                // Pontos

                writer.WriteStartElement("Folder");
                writer.WriteElementString("name", "Historico de posicoes do veiculo");
                writer.WriteElementString("open", "1");

                // kml.PlaceMark must be non-null, since foreach over null throws; an empty list
                // gives an empty Folder.
                foreach (var item in kml.PlaceMark)
                {
                    // KML wants longitude first and a dot as decimal separator, so commas are
                    // swapped: Longitude "-46,63" and Latitude "-23,55" give "-46.63,-23.55,0"
                    // with altitude 0. Strings that already use dots pass through unchanged.
                    string dados = item.Longitude.Replace(",", ".") + "," + item.Latitude.Replace(",", ".") + ",0";
                    string motorista = string.IsNullOrEmpty(item.DriverName) ? "Motorista não cadastrado" : item.DriverName;
                    // Only the exact string "7" yields Desligada; any other value, including null,
                    // yields Ligada.
                    string ignition = (item.Ignition == "7") ? "Desligada" : "Ligada";
                    string moving = item.IsMoving ? "Sim" : "Não";
                    writer.WriteStartElement("Placemark");

                    writer.WriteStartElement("description");
                    // The popup is an HTML table kept as CDATA so its markup is not escaped.
                    // Latitude and longitude appear here as received, before comma replacement,
                    // and the date uses the "s" pattern, yyyy-MM-ddTHH:mm:ss with no offset.
                    writer.WriteCData(
                        "<table width='315'>" +
                        "<tr>" +
                        "<td><b>Motorista:</b></td>" +
                        "\t<td>" + motorista + "</td>" +
                        "</tr>" +
                        " <tr>" +
                        "\t<td><b>Veículo:</b></td>" +
                        "\t<td>" + kml.DeviceName + "</td>" +
                        "</tr>" +
                        "<tr>" +
                        "\t<td><b>Data:</b></td>" +
                        "\t<td>" + item.LocalCreationTime.ToString("s") + "</td>" +
                        "</tr>" +
                        "<tr>" +
                        "\t<td><b>Latitude:</b></td>" +
                        "\t<td>" + item.Latitude + "</td>" +
                        "</tr>" +
                        "<tr>" +
                        "\t<td><b>Longitude:</b></td>" +
                        "\t<td>" + item.Longitude + "</td>" +
                        "</tr>" +
                        "<tr>" +
                        "\t<td><b>Velocidade:</b></td>" +
                        "\t<td>" + item.Speed + "</td>" +
                        "</tr>" +
                        "<tr>" +
                        "\t<td><b>Ignição:</b></td>" +
                        "\t<td>" + ignition + "</td>" +
                        "</tr>" +
                        "<tr>" +
                        "\t<td><b>Movendo:</b></td>" +
                        "<td>" + moving + " </td>" +
                        "</tr>" +
                        "</table>"
                    );
                    writer.WriteEndElement();
                    // Address becomes the pin's visible name, which only the highlight style
                    // shows.
                    writer.WriteElementString("name", item.Address);
                    // Style always returns the StyleMap id, so every pin uses the normal/highlight
                    // pair.
                    writer.WriteElementString("styleUrl", item.Style);
                    writer.WriteStartElement("Point");
                    writer.WriteElementString("coordinates", dados);
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    // KML separates coordinate tuples by whitespace, so a single space joins them.
                    routeCoordinates += dados + " ";
                }
                // Closes the Folder, making the route Placemark a sibling of the Folder inside
                // Document.
                writer.WriteEndElement();
                // Route Placemark with its style written inline: a 4-wide line through every
                // position.
                writer.WriteStartElement("Placemark");
                writer.WriteElementString("styleUrl", "styles.kml#jugh_style");
                writer.WriteStartElement("Style");
                writer.WriteAttributeString("", "id", null, "styles.kml#jugh_style");
                writer.WriteStartElement("LineStyle");
                writer.WriteElementString("color", "ffff0000");
                writer.WriteElementString("width", "4");
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteStartElement("LineString");
                // tessellate 1 lets the line follow the ground between distant points.
                writer.WriteElementString("tessellate", "1");
                writer.WriteElementString("coordinates", routeCoordinates);
                writer.WriteEndElement();
                writer.WriteEndElement();
                // Closes Document, then kml; WriteEndDocument closes anything still open.
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndDocument();
                return stream;
            }
        }

        /// <summary>
        /// Writes the control-areas document: two shared styles, then one Folder holding a polygon
        /// Placemark per geofence followed by a pin Placemark per point of interest. It flushes and
        /// rewinds the stream so callers can read it from the start.
        /// </summary>
        public static MemoryStream KmlPoints(List<PointOfInterestData> points, List<GeoFenceData> geos)
        {
            var stream = new MemoryStream();
            // Null lists are treated as empty, so either argument may be null and the document
            // then simply lacks that section.
            if (points == null)
                points = new List<PointOfInterestData>();
            if (geos == null)
                geos = new List<GeoFenceData>();
            using (var writer = XmlWriter.Create(stream))
            {
                writer.WriteStartDocument();
                // Only the default KML namespace is declared here; no extra prefixes are needed.
                writer.WriteStartElement("kml", "http://www.opengis.net/kml/2.2");
                writer.WriteStartElement("Document");
                writer.WriteElementString("name", "Áreas de controle");
                writer.WriteElementString("description", "Áreas de controle geradas pela torveRen");

                writer.WriteStartElement("Style");
                writer.WriteAttributeString("id", "poly-0000FF-3000-51-normal");
                writer.WriteStartElement("LineStyle");
                writer.WriteElementString("color", "ffff0000");
                writer.WriteElementString("width", "1.5");
                writer.WriteEndElement(); // LineStyle
                writer.WriteStartElement("PolyStyle");
                writer.WriteElementString("color", "33ff0000");
                writer.WriteElementString("fill", "1");
                writer.WriteElementString("outline", "1");
                writer.WriteEndElement(); // PolyStyle
                writer.WriteEndElement(); // Style

                writer.WriteStartElement("Style");
                writer.WriteAttributeString("id", "pointStyle");
                writer.WriteStartElement("IconStyle");
                writer.WriteElementString("scale", "1.1");
                writer.WriteStartElement("Icon");
                writer.WriteElementString("href", "http://maps.google.com/mapfiles/kml/shapes/placemark_circle.png");
                writer.WriteEndElement(); // Icon
                writer.WriteEndElement(); // IconStyle
                writer.WriteEndElement(); // Style

                writer.WriteStartElement("Folder");
                writer.WriteElementString("name", "Áreas de controle");
                // Each geofence's name is used both as Placemark name and inside the popup table.
                foreach (var item in geos)
                {
                    writer.WriteStartElement("Placemark");
                    writer.WriteElementString("name", item.Name);
                    writer.WriteStartElement("description");
                    writer.WriteCData(
                        "<table width='315'>" +
                        "<tr>" +
                        "<td><b>Nome:</b></td>" +
                        "<td>" + item.Name + "</td>" +
                        "</tr>" +
                        "</table>");
                    writer.WriteEndElement();
                    writer.WriteElementString("styleUrl", "#poly-0000FF-3000-51-normal");

                    writer.WriteStartElement("Polygon");
                    writer.WriteStartElement("outerBoundaryIs");
                    writer.WriteStartElement("LinearRing");
                    writer.WriteElementString("tessellate", "1");
                    writer.WriteStartElement("coordinates");
                    // Vertices are written raw, one lon,lat,0 tuple per line, in item.Points
                    // order; InvariantCulture guarantees a dot separator whatever the current
                    // culture, e.g. longitude -46.6 and latitude -23.5 write "-46.6,-23.5,0".
                    // WriteRaw skips escaping, which numeric text does not need.
                    foreach (var point in item.Points)
                    {
                        string coordinate = point.Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + point.Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture) + ",0";
                        writer.WriteRaw(coordinate);
                        writer.WriteRaw("\n");
                    }
                    writer.WriteEndElement(); // coordinates
                    writer.WriteEndElement(); // LinearRing
                    writer.WriteEndElement(); // OuterBoundaryIs
                    writer.WriteEndElement(); // Polygon
                    writer.WriteEndElement(); // Placemark
                }
                // Points of interest follow the geofences in the same Folder, each as a single
                // Point using the pointStyle id.
                foreach (var item in points)
                {
                    writer.WriteStartElement("Placemark");

                    writer.WriteElementString("name", item.Name);
                    writer.WriteElementString("styleUrl", "#pointStyle");

                    writer.WriteStartElement("Point");
                    writer.WriteElementString("coordinates", item.Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + item.Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture) + ",0");
                    writer.WriteEndElement(); // Point

                    writer.WriteEndElement(); // Placemark
                }
                writer.WriteEndElement(); // Folder
                writer.WriteEndElement(); // Document
                writer.WriteEndElement(); // kml
                writer.WriteEndDocument();
                // Flush must come before the rewind so every buffered byte is written while
                // Position is still at the end.
                writer.Flush();
                stream.Position = 0;
                return stream;
            }
        }

        /// <summary>
        /// Writes a route document: the same header and styles as Kml, a Folder with one pin per
        /// entry of kml.Areas, then one LineString through all kml.PlaceMark positions, which get
        /// no pins of their own. Both Areas and PlaceMark must be non-null.
        /// </summary>
        public static MemoryStream KmlOnlyRoute(KmlResult kml)
        {
            string routeCoordinates = "";
            var stream = new MemoryStream();
            using (XmlWriter writer = XmlWriter.Create(stream))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("kml", xmlns_kml);
                writer.WriteAttributeString("xmlns", "gx", null, xmlns_gx);
                writer.WriteAttributeString("xmlns", "kml", null, xmlns_kml);
                writer.WriteAttributeString("xmlns", "atom", null, xmlns_atom);

                writer.WriteStartElement("Document");
                writer.WriteElementString("name", "Rota do LeadTime");
                writer.WriteElementString("description", "Posições geradas pela torveRen");
                writer.WriteElementString("open", "1");

                writer.WriteStartElement("StyleMap");
                writer.WriteAttributeString("", "id", null, "icon-503-DB4436");
                writer.WriteStartElement("Pair");
                writer.WriteElementString("key", "normal");
                writer.WriteElementString("styleUrl", "#icon-503-DB4436-normal");
                writer.WriteEndElement();
                writer.WriteStartElement("Pair");
                writer.WriteElementString("key", "highlight");
                writer.WriteElementString("styleUrl", "#icon-503-DB4436-highlight");
                writer.WriteEndElement();
                writer.WriteEndElement();


                #region Style
                writer.WriteStartElement("Style");
                writer.WriteAttributeString("", "id", null, "icon-503-DB4436-highlight");
                writer.WriteStartElement("IconStyle");
                writer.WriteElementString("color", "ff3644db");
                writer.WriteElementString("scale", "1.1");
                writer.WriteStartElement("Icon");
                writer.WriteElementString("href", image);
                writer.WriteEndElement();
                writer.WriteStartElement("hotSpot");
                writer.WriteAttributeString("", "x", null, "16");
                writer.WriteAttributeString("", "y", null, "32");
                writer.WriteAttributeString("", "xunits", null, "pixels");
                writer.WriteAttributeString("", "yunits", null, "insetPixels");
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteStartElement("LabelStyle");
                writer.WriteElementString("scale", "1.1");
                writer.WriteEndElement();
                writer.WriteEndElement();
                // Normal
                writer.WriteStartElement("Style");
                writer.WriteAttributeString("", "id", null, "icon-503-DB4436-normal");
                writer.WriteStartElement("IconStyle");
                writer.WriteElementString("color", "ff3644db");
                writer.WriteElementString("scale", "1.1");
                writer.WriteStartElement("Icon");
                writer.WriteElementString("href", image);
                writer.WriteEndElement();
                writer.WriteStartElement("hotSpot");
                writer.WriteAttributeString("", "x", null, "16");
                writer.WriteAttributeString("", "y", null, "32");
                writer.WriteAttributeString("", "xunits", null, "pixels");
                writer.WriteAttributeString("", "yunits", null, "insetPixels");
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteStartElement("LabelStyle");
                writer.WriteElementString("scale", "0");
                writer.WriteEndElement();
                writer.WriteEndElement();
                #endregion
                writer.WriteStartElement("Folder");
                writer.WriteElementString("name", "Rota");
                writer.WriteElementString("open", "1");

                // Each area pin shows its coordinates and MaxTimeInMinutes in a popup and uses the
                // area Name as label.
                foreach (var item in kml.Areas)
                {
                    // ToString follows the current culture, which may produce a decimal comma; the
                    // replace turns, for example, "-23,55" into "-23.55" for KML.
                    string dados = item.Point.Longitude.ToString().Replace(",", ".") + "," + item.Point.Latitude.ToString().Replace(",", ".") + ",0";
                    writer.WriteStartElement("Placemark");
                    writer.WriteStartElement("description");
                    writer.WriteCData(
                        "<table width='315'>" +
                        "<tr>" +
                        "<td><b>Latitude:</b></td>" +
                        "\t<td>" + item.Point.Latitude.ToString() + "</td>" +
                        "</tr>" +
                        "<tr>" +
                        "<td><b>Longitude:</b></td>" +
                        "\t<td>" + item.Point.Longitude.ToString() + "</td>" +
                        "</tr>" +
                        " <tr>" +
                        "<td><b>Máximo tempo na área:</b></td>" +
                        "\t<td>" + item.MaxTimeInMinutes.ToString() + "</td>" +
                        "</tr>" +                        
                        "</table>"
                    );

                    writer.WriteEndElement();
                    writer.WriteElementString("name", item.Name);
                    // Points at the StyleMap, so area pins get the same normal and highlight
                    // styles as Kml's pins.
                    writer.WriteElementString("styleUrl", "#icon-503-DB4436");
                    writer.WriteStartElement("Point");
                    writer.WriteElementString("coordinates", dados);
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }

                // Only the coordinates of each position are used, in list order, each tuple ending
                // with a space: "-46,63" and "-23,55" append "-46.63,-23.55,0 ".
                foreach (var item in kml.PlaceMark)
                {
                    routeCoordinates += item.Longitude.Replace(",", ".") + "," + item.Latitude.Replace(",", ".") + ",0 ";
                }
                // Closes the Folder so the route Placemark sits beside it in Document.
                writer.WriteEndElement();
                writer.WriteStartElement("Placemark");
                writer.WriteElementString("styleUrl", "styles.kml#jugh_style");
                writer.WriteStartElement("Style");
                writer.WriteAttributeString("", "id", null, "styles.kml#jugh_style");
                writer.WriteStartElement("LineStyle");
                writer.WriteElementString("color", "ffff0000");
                writer.WriteElementString("width", "4");
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteStartElement("LineString");
                writer.WriteElementString("tessellate", "1");
                writer.WriteElementString("coordinates", routeCoordinates);
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndDocument();
                return stream;
            }
        }

        /// <summary>
        /// Uses NetTopologySuite's GeometricShapeFactory to approximate a circle around origin with
        /// nPts points and returns the polygon's ring coordinates, which are closed, so the last
        /// repeats the first.
        /// </summary>
        public static List<Coordinate> CreateCircle(Coordinate origin, double size, int nPts = 50)
        {
            // Size is the diameter in coordinate units, scaled from size by 1.8 / 100000: size 100
            // gives 180 / 100000 = 0.0018, so the ring spans 0.0018 units across and 0.0009 from
            // centre to edge.
            var shapeFactory = new GeometricShapeFactory
            {
                Centre = origin,
                Size = (size * 1.8) / 100000,
                NumPoints = nPts
            };

            var circleShape = shapeFactory.CreateCircle();
            return circleShape.Coordinates.ToList();
        }
    }

    /// <summary>
    /// JSON-mapped input for Kml and KmlOnlyRoute; DeviceName fills the vehicle row of every Kml
    /// popup.
    /// </summary>
    public class KmlResult
    {
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
        [JsonProperty(PropertyName = "deviceName")]
        public string DeviceName { get; set; }
        [JsonProperty(PropertyName = "features")]
        public List<KmlFeature> PlaceMark { get; set; }
        /// <summary>
        /// Read only by KmlOnlyRoute, which writes one pin per area.
        /// </summary>
        [JsonProperty(PropertyName = "Areas")]
        public List<PointDataNew> Areas { get; set; }
    }

    /// <summary>
    /// One tracked position. Latitude, Longitude and Speed are strings, so Kml formats them only by
    /// swapping decimal commas for dots.
    /// </summary>
    public class KmlFeature
    {
        /// <summary>
        /// Filled from the JSON key adress; Kml writes it as the pin name.
        /// </summary>
        [JsonProperty(PropertyName = "adress")]
        public string Address { get; set; }
        [JsonProperty(PropertyName = "speed")]
        public string Speed { get; set; }
        [JsonProperty(PropertyName = "driverName")]
        public string DriverName { get; set; }
        [JsonProperty(PropertyName = "localCreationTime")]
        public DateTime LocalCreationTime { get; set; }
        /// <summary>
        /// Get-only and constant, so every feature references the StyleMap id written by Kml;
        /// having no setter, it cannot take a value from incoming JSON.
        /// </summary>
        [JsonProperty(PropertyName = "style")]
        public string Style
        {
            get
            {
                return "#icon-503-DB4436";
            }
        }
        [JsonProperty(PropertyName = "latitude")]
        public string Latitude { get; set; }
        [JsonProperty(PropertyName = "longitude")]
        public string Longitude { get; set; }
        /// <summary>
        /// Compared by Kml against the exact string "7" to choose the ignition label.
        /// </summary>
        [JsonProperty(PropertyName = "ignition")]
        public string Ignition { get; set; }
        [JsonProperty(PropertyName = "isMoving")]
        public bool IsMoving { get; set; }
    }
}
