/*
 * Converts GeoJSON text into a KML document returned as bytes. Each feature becomes one placemark
 * with its own numbered style: black lines of width 2, and a fill color that differs for polygon
 * geometries. ConvertToKmlGeometry maps points, optional line strings and polygons with holes,
 * swapping coordinates into latitude-first order. Any other shape leaves the placemark without
 * geometry.
 */
using System;
using System.IO;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO;
using SharpKml.Dom;
using SharpKml.Engine;
using SharpKml.Base;

public class GeoJsonToKmlConverter
{
    public static byte[] ConvertGeoJsonToKml(string geoJsonContent, double speedMax, double speedMin, bool includeLineString)
    {
        // Desserializa o GeoJSON diretamente para um FeatureCollection
        GeoJsonReader geoJsonReader = new GeoJsonReader();
        var featureCollection = geoJsonReader.Read<FeatureCollection>(geoJsonContent);

        var kmlDocument = new SharpKml.Dom.Document();
        int counterStyle = 0;

        foreach (var feature in featureCollection)
        {
            // Colors are KML aabbggrr hex; polygon fills use alpha 7F, about half opaque, while
            // other features keep this opaque default.
            string colorGeometry = "FF000000";

            if (feature.Geometry is NetTopologySuite.Geometries.Polygon)
            {
                colorGeometry = "7F006400";
            }

            // The counter gives each feature its own id, featureStyle_0, featureStyle_1 and so on,
            // which the placemark's relative StyleUrl #featureStyle_N points back to.
            var styleId = $"featureStyle_{counterStyle++}";

            var style = new SharpKml.Dom.Style
            {
                Id = styleId,
                Line = new SharpKml.Dom.LineStyle
                {
                    Color = Color32.Parse("FF000000"),
                    Width = 2
                },
                Polygon = new SharpKml.Dom.PolygonStyle
                {
                    Color = Color32.Parse(colorGeometry)
                }
            };
            kmlDocument.AddStyle(style);

            // Cria um placemark para cada feature
            var placemark = new Placemark
            {
                Name = feature.Attributes?.GetOptionalValue("id")?.ToString() ?? "Elemento",
                Geometry = ConvertToKmlGeometry(feature.Geometry, includeLineString),
                StyleUrl = new Uri("#" + styleId, UriKind.Relative)
            };

            // The placemark's Name falls back to Elemento when the feature has no attributes or no
            // id attribute, and its Geometry is null for unsupported shapes.
            kmlDocument.AddFeature(placemark);
        }

        var kml = new Kml { Feature = kmlDocument };

        using (var stream = new MemoryStream())
        {
            // KmlFile.Create wraps the Kml root so Save can write the XML into the memory stream;
            // ToArray then copies out all written bytes.
            KmlFile.Create(kml, true).Save(stream);
            return stream.ToArray();
        }
    }

    private static SharpKml.Dom.Geometry ConvertToKmlGeometry(NetTopologySuite.Geometries.Geometry geometry, bool includeLineString)
    {
        // NTS stores GeoJSON longitude as X and latitude as Y, while Vector takes latitude first,
        // so every conversion below passes Y then X.
        if (geometry is NetTopologySuite.Geometries.Point point)
        {
            return new SharpKml.Dom.Point
            {
                Coordinate = new Vector(point.Y, point.X) // Latitude, Longitude
            };
        }
        else if (geometry is NetTopologySuite.Geometries.LineString lineString && includeLineString)
        {
            // Line strings are converted only when includeLineString is true; otherwise they fail
            // every branch and return null.
            var kmlLineString = new SharpKml.Dom.LineString();
            kmlLineString.Coordinates = new SharpKml.Dom.CoordinateCollection();
            foreach (var coord in lineString.Coordinates)
            {
                kmlLineString.Coordinates.Add(new Vector(coord.Y, coord.X));
            }

            return kmlLineString;
        }
        else if (geometry is NetTopologySuite.Geometries.Polygon polygon)
        {
            var kmlPolygon = new SharpKml.Dom.Polygon();
            var outerBoundary = new SharpKml.Dom.OuterBoundary();
            outerBoundary.LinearRing = new SharpKml.Dom.LinearRing();
            outerBoundary.LinearRing.Coordinates = new SharpKml.Dom.CoordinateCollection();

            // Ring coordinates are copied in order, including the closing point that repeats the
            // first.
            foreach (var coord in polygon.ExteriorRing.Coordinates)
            {
                outerBoundary.LinearRing.Coordinates.Add(new Vector(coord.Y, coord.X)); // Latitude, Longitude
            }

            kmlPolygon.OuterBoundary = outerBoundary;

            // Each interior ring becomes a KML inner boundary, so holes carry over.
            foreach (var interiorRing in polygon.InteriorRings)
            {
                var innerBoundary = new SharpKml.Dom.InnerBoundary();
                innerBoundary.LinearRing = new SharpKml.Dom.LinearRing();
                innerBoundary.LinearRing.Coordinates = new SharpKml.Dom.CoordinateCollection();
                foreach (var coord in interiorRing.Coordinates)
                {
                    innerBoundary.LinearRing.Coordinates.Add(new Vector(coord.Y, coord.X)); // Latitude, Longitude
                }

                kmlPolygon.AddInnerBoundary(innerBoundary);
            }

            return kmlPolygon;
        }

        // Multi-part geometries, collections and excluded line strings end here.
        return null;
    }
}
