/*
 * Turns a time-ordered list of machine telemetry points into map geometry: line strings for moves
 * without work, points for key, idle and turned-off events, and polygons for the ground an
 * implement covers while working. Generate walks the points once, looking up to three points
 * ahead. It cleans position spikes, skips jitter, smooths headings through gentle turns and tracks
 * the left and right swath edges in state carried between iterations. For each step
 * PolylineToPolygon builds a ring from the previous edges and the current heading, one band per
 * run of active sections. When a ring has enough vertices, NormalizePolygonShape may reorder them
 * based on area.
 */
#nullable enable

using _torveRen.Common.Data.General;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using static _torveRen.Common.Enumerator.Telemetry;
using _torveRen.Common.Utilities;

namespace _torveRen.Common.Maps;

/// <summary>
/// Stateless; every value that carries from one point to the next lives in locals of Generate, so
/// concurrent calls do not share state.
/// </summary>
public static class PathBuilder
{
    #region settings

    /// <summary>
    /// Starting turn limit in degrees for the curve test in Generate; tempTempAngle returns to it
    /// after a curve.
    /// </summary>
    private const double initialAngle = 55;
    /// <summary>
    /// Turn limit in degrees below which headings are smoothed. It is also the value tempTempAngle
    /// takes after a curve pivot is chosen, and the maximum gap allowed between smoothed and raw
    /// look-ahead headings.
    /// </summary>
    private const double angleCorrectionThreshold = 30;
    /// <summary>
    /// Value of the sequential-curve counter at which a curve pivot is chosen on the inner side of
    /// the swath.
    /// </summary>
    private const int curveCounter = 1;

    #endregion

    /// <summary>
    /// Returns one GeoJson built from points. The input list is changed in place: head-pack events
    /// are removed. numOfSections defaults to 1 and implementLength to 2.5. Both are used only when
    /// a point has no Sections array, because an array's length overrides the count. Each step
    /// draws from points[index] towards points[index + 1], so the result depends on the list being
    /// in time order.
    /// </summary>
    public static GeoJson Generate(List<PropertyLatLngData> points, string deviceModel, EVehicleTypeBehavior deviceBehavior, EnumManufacturer manufacturer, uint? numOfSections = null, double? implementLength = null)
    {
        numOfSections ??= 1;
        // A length of 0 would give zero section widths, so it is treated like a missing value.
        if (implementLength is null or 0) implementLength = 2.5;

        // Removing these first means the neighbour lookups below never land on a head-pack event.
        points.RemoveAll(x => x.TransmissionReason == TransmissionReason.GALILEO_HEAD_PACK_EVENT);

        var geoJson = new GeoJson();
        // Extra rotation in degrees added to all four perpendicular bearings. It is reset to 0
        // whenever raw headings are used.
        var deltaRotation = 0.0;
        // Minimum step length in metres. Shorter steps are skipped for non-Galileo devices, and
        // shorter look-ahead steps do not count as valid headings.
        var deltaCurveRadius = 2.0;
        // Current curve test limit. It is 55 normally and 30 right after a curve pivot is chosen.
        var tempTempAngle = initialAngle;

        // Counts consecutive steps that fail the gentle-turn test while the look-ahead step is
        // valid. Its values 0, 1 and more than 1 choose how the swath edges are placed.
        var numberOfSequentialCurvedEvents = 0U;
        // The counter's value on the previous drawn step. PolylineToPolygon uses it to spot the
        // step where a curve ends, when the value falls to 0.
        var lastNumberOfSequentialCurvedEvents = 0U;

        // Altitude jitter state for non-Galileo devices. A value of 0 means it has not been
        // measured yet.
        var altDistanceAverage = 0.0;
        var lastAlt = 0.0;

        // The pivot edge point during a curve. At most one of the two is non-null after a pivot is
        // chosen.
        LatLngData? centerPointLeft = null;
        LatLngData? centerPointRight = null;
        // Swath edge points left at the end of the last drawn step. They become the back edge of
        // the next polygon.
        LatLngData? referencePointLeft = null;
        LatLngData? referencePointRight = null;

        // Set when headings were smoothed. It clears the curve counter at the start of the next
        // iteration.
        var flagCurve = false;

        // Headings in degrees at the start and end of the current step. They may be smoothed
        // across iterations.
        var currentAzimuth = 0.0;
        var nextAzimuth = 0.0;

        // Half the implement width, divided by 1000. This is the offset distance passed to
        // Geo.SetOffset throughout. For example, 2.5 gives 0.00125 per side.
        var firstHalfOfImplement = implementLength.Value / 1000 / 2;
        var secondHalfOfImplement = implementLength.Value / 1000 / 2;

        // Setting this to 0 turns off the short-step skip and the short look-ahead rejection for
        // tractors.
        if (deviceBehavior.ItsTractor()) deltaCurveRadius = 0;

        var tempAngleTurningPoint = angleCorrectionThreshold;

        // The loop stops two short of the end, so points[index + 1] and points[index + 2] always
        // exist inside it. The last two points are never drawn as the start of a step.
        for (var index = 0; index < points.Count - 2; index++)
        {
            var point = points[index];
            var pointNext = index < points.Count ? points[index + 1] : null;

            if (point is null || point.TimeElapsed == 0) continue;

            // A fresh copy, so the cleaning rules below can move the step's start without changing
            // the input point.
            var pointOne = new LatLngData { Lat = point.Lat, Lng = point.Lng };

            #region Checking Displacement
            // Displacement points always get a plain two-point line to the next point, in addition
            // to any handling that follows.
            if (IsDisplacement(point) && pointNext is not null)
            {
                var isManeuvering = point.Flag?.Maneuvering ?? false;
                var isWorking = point.TransmissionReason == TransmissionReason.MACHINE_WORKING_EVENT;

                // Maneuvering keeps its own reason, which must be non-null here. Otherwise
                // being-dislocated stays as it is, and every other displacement, such as working
                // with all sections off or the accessory key, is relabelled as dislocating.
                var tr = isManeuvering
                    ? point.TransmissionReason!.Value
                    : (point.TransmissionReason == TransmissionReason.MACHINE_BEING_DISLOCATED_EVENT
                        ? TransmissionReason.MACHINE_BEING_DISLOCATED_EVENT
                        : TransmissionReason.MACHINE_DISLOCATING_EVENT);

                // The flags are changed on a copy, so the original point keeps its values for any
                // later point or polygon built from it.
                var newContext = CopyContext(point);
                newContext.TransmissionReason = tr;
                newContext.Maneuvering = isManeuvering;
                newContext.Dislocating = !isManeuvering;
                newContext.Working = isWorking;

                geoJson.AppendLineString(
                   new List<LatLngData>
                   {
                       new() { Lat = point.Lat, Lng = point.Lng },
                       new() { Lat = pointNext.Lat, Lng = pointNext.Lng }
                   },
                   newContext);
            }
            #endregion

            // Key events end here as a single point. An accessory-key event has already added a
            // line above, because IsDisplacement counts it.
            if (point.TransmissionReason is TransmissionReason.MACHINE_ACCESSORY_KEY_EVENT or TransmissionReason.MACHINE_AUXILIARY_KEY_ON_EVENT)
            {
                geoJson.AppendPoint(
                    new LatLngData { Lat = point?.Lat ?? 0, Lng = point?.Lng ?? 0 },
                    point);
                continue;
            }

            // Smoothing on the previous iteration restarts the sequential-curve count.
            if (flagCurve)
            {
                numberOfSequentialCurvedEvents = 0;
                flagCurve = false;
            }

            // Neighbours: pointZero is the previous point, pointNext the next one, pointThree the
            // one after it, and pointFour three ahead. pointFour is null on the last iteration.
            var pointZero = index > 0 ? points[index - 1] : null;

            var pointThree = index < points.Count - 2 ? points[index + 2] : null;
            var pointFour = index < points.Count - 3 ? points[index + 3] : null;

            var sections = point.Sections;

            var generateNewJson = true;

            // Missing neighbours become coordinates 0,0 rather than null, so the distance and
            // bearing calls below always get a value.
            var center = new LatLngData { Lat = pointZero?.Lat ?? 0, Lng = pointZero?.Lng ?? 0 };
            var pointTwo = new LatLngData { Lat = pointNext?.Lat ?? 0, Lng = pointNext?.Lng ?? 0 };
            var centerPointLeftNextNext = new LatLngData { Lat = pointThree?.Lat ?? 0, Lng = pointThree?.Lng ?? 0 };
            var centerPointLeftNextNextNext = new LatLngData { Lat = pointFour?.Lat ?? 0, Lng = pointFour?.Lng ?? 0 };

            var distanceCenterToPointTwo = Geo.GetDistance(pointOne, pointTwo, EnumDistanceType.METERS);
            // The name reads the other way round: this is true when the point is not a
            // being-dislocated event. Only then are the cleaning rules applied.
            var flagMachineBeingDislocated = point.TransmissionReason != TransmissionReason.MACHINE_BEING_DISLOCATED_EVENT;

            var distanceCenterToPointTwoCurved = Geo.GetDistance(pointOne, centerPointLeftNextNext, EnumDistanceType.METERS);

            // True when the point two ahead is no farther away, to 0.1 m, than the next point. In
            // other words, the next point overshoots.
            var evaluationOne =
                (Calculator.Round(distanceCenterToPointTwoCurved, 1) <= Calculator.Round(distanceCenterToPointTwo, 1));

            var latitudeDifference = pointOne.Lat - pointTwo.Lat < 0 ? (pointOne.Lat - pointTwo.Lat) * -1 : pointOne.Lat - pointTwo.Lat;
            var longitudeDifference = pointOne.Lng - pointTwo.Lng < 0 ? (pointOne.Lng - pointTwo.Lng) * -1 : pointOne.Lng - pointTwo.Lng;

            // Both differences are absolute values. The next point must differ from the current
            // one in both latitude and longitude.
            var evaluationTwo = (latitudeDifference != 0 && longitudeDifference != 0);

            var cleanParsedPol = evaluationOne && evaluationTwo;

            var distanceTwoNext = Geo.GetDistance(pointTwo, centerPointLeftNextNext, EnumDistanceType.METERS);
            var distanceNextCenter = Geo.GetDistance(centerPointLeftNextNext, center, EnumDistanceType.METERS);

            // Next point is over 150 m from both the current point and the point after it, while
            // the point after it lies within 100 m of the previous point. This is an isolated
            // spike.
            var cleanCascading = distanceCenterToPointTwo > 150 && distanceTwoNext > 150 && distanceNextCenter < 100;
            // A jump of more than 400 m reported at speed 0.
            var cleanStopped = distanceCenterToPointTwo > 400 && point.Speed == 0;

            // A long jump to a next point that repeats the point after it.
            var cleanBypass = distanceCenterToPointTwo > 300 && (pointTwo.Lat == pointThree.Lat && pointTwo.Lng == pointThree.Lng);

            // Midpoint of the next point and the point after it, used to pull an overshooting next
            // point back.
            var latitudeMiddle = (pointTwo.Lat + centerPointLeftNextNext.Lat) / 2;
            var longitudeMiddle = (pointTwo.Lng + centerPointLeftNextNext.Lng) / 2;

            // Only the first matching rule applies, in this order: replace the spike with the
            // point after it, pull to the midpoint (not for tractors or sprayers), collapse the
            // step onto the next point when stopped, or skip the step.
            if (flagMachineBeingDislocated)
            {
                if (cleanCascading)
                {
                    pointTwo.Lat = centerPointLeftNextNext.Lat;
                    pointTwo.Lng = centerPointLeftNextNext.Lng;
                }
                else if (cleanParsedPol && !deviceBehavior.ItsTractor() && !deviceBehavior.ItsSprayer())
                {
                    pointTwo.Lat = latitudeMiddle;
                    pointTwo.Lng = longitudeMiddle;
                }
                else if (cleanStopped)
                {
                    // Moving the start onto the end leaves a zero-length step, but the distances
                    // already computed above keep their values.
                    pointOne.Lat = pointTwo.Lat;
                    pointOne.Lng = pointTwo.Lng;
                }
                else if (cleanBypass)
                {
                    // Skipping here also leaves the swath edges and curve counter untouched, so
                    // the next polygon starts from older edges.
                    continue;
                }
            }

            #region "2018 Vehicle Treatment (Right Path/Curve)

            if (manufacturer != EnumManufacturer.GALILEO)
            {
                // Steps shorter than deltaCurveRadius (2 m, or never for tractors) are skipped.
                if (distanceCenterToPointTwo < deltaCurveRadius) continue;

                // The altitude filter runs only when the current, next and following points all
                // carry an altitude.
                if (point.Alt is not null && pointNext.Alt is not null && pointThree.Alt is not null)
                {
                    if (altDistanceAverage == 0)
                    {
                        // First measurement: the altitude change across two steps. For example,
                        // 100 and 98 give 2.
                        altDistanceAverage = Math.Abs((double)(point.Alt - pointThree.Alt));
                    }

                    // A change of at least 1.5 in altitude over a step under 3 m is treated as
                    // jitter, and the step is skipped.
                    if (altDistanceAverage >= 1.5 && distanceCenterToPointTwo < 3)
                    {
                        if (lastAlt == 0)
                        {
                            // The first skipped step pins lastAlt. Later short steps are compared
                            // with that pinned altitude until the change drops below 1.5.
                            lastAlt = (double)point.Alt;
                            altDistanceAverage = Math.Abs(lastAlt - (double)pointNext.Alt);
                            continue;
                        }

                        altDistanceAverage = Math.Abs(lastAlt - (double)point.Alt);
                        continue;
                    }

                    // Any step that is not skipped clears the altitude state, so the next step
                    // measures afresh.
                    altDistanceAverage = 0;
                    lastAlt = 0;
                }
            }
            else
            {
                // Galileo sprayers that are not being dislocated skip slow (6 or less), short
                // (under 5 m) steps whose next point and the point after it are exactly the same
                // distance away.
                if (point.Speed is not null && deviceBehavior.ItsSprayer() && flagMachineBeingDislocated)
                {
                    if (point.Speed <= 6 && distanceCenterToPointTwo < 5 && distanceCenterToPointTwo == distanceCenterToPointTwoCurved)
                        continue;
                }
            }
            #endregion

            // Bearings in [0, 360) of the current step, the next step and the step after it. A
            // bearing of 0 also results from identical points.
            var azimuthPointTwo = NormalizedAngleDirection(pointOne, pointTwo, false);

            var azimuthPointThree = centerPointLeftNextNext != null ? NormalizedAngleDirection(pointTwo, centerPointLeftNextNext, false) : azimuthPointTwo;
            var azimuthPointFour = centerPointLeftNextNextNext != null ? NormalizedAngleDirection(centerPointLeftNextNext, centerPointLeftNextNextNext, false) : azimuthPointTwo;

            var distanceCenterPointTwoCurved = Geo.GetDistance(pointTwo, centerPointLeftNextNext, EnumDistanceType.METERS);
            var distancePointTwoCenterLeftNextNextNextNext = Geo.GetDistance(centerPointLeftNextNext, centerPointLeftNextNextNext, EnumDistanceType.METERS);

            // A look-ahead step counts only when it is longer than deltaCurveRadius and has a
            // nonzero bearing.
            var evaluationThree = distanceCenterPointTwoCurved > deltaCurveRadius && azimuthPointThree != 0;
            var evaluationFour = distancePointTwoCenterLeftNextNextNextNext > deltaCurveRadius && azimuthPointFour != 0;

            // Compares full-circle bearings and keeps the smaller turn, in [0, 180]. For example,
            // 30 and 330 give 60.
            var angleRotationCenter = Math.Abs(NormalizedAngleDirection(pointOne, pointTwo, false) - NormalizedAngleDirection(centerPointLeftNextNext, centerPointLeftNextNextNext, false));
            angleRotationCenter = (angleRotationCenter + 3600) % 360;
            angleRotationCenter = Math.Min(angleRotationCenter, 360 - angleRotationCenter);

            // Curve test: not the first point, and either the turn is under the current limit or
            // more than seven curve steps have been counted.
            if (index != 0 && (angleRotationCenter < tempTempAngle || numberOfSequentialCurvedEvents > 7) && index <= points.Count - 3)
            {
                // Right after a pivot was chosen, the limit is 30. The first later pass through
                // here restores 55 and does no smoothing that time.
                if (Math.Abs(tempTempAngle - tempAngleTurningPoint) < 0.0001)
                    tempTempAngle = initialAngle;
                else if (azimuthPointTwo != 0 && angleRotationCenter < angleCorrectionThreshold)
                {
                    // Blends the previous, next and current headings with up to two valid
                    // look-ahead headings. Bearings wrap at 360, so the blend is the direction of
                    // the sum of their unit vectors, in radians: 350 and 10 give 0, not 180.
                    currentAzimuth = Math.Atan2(Math.Sin(Point.ToRadian(currentAzimuth))
                                      + Math.Sin(Point.ToRadian(nextAzimuth))
                                      + Math.Sin(Point.ToRadian(azimuthPointTwo))
                                      + (evaluationThree ? Math.Sin(Point.ToRadian(azimuthPointThree)) : 0)
                                      + (evaluationFour ? Math.Sin(Point.ToRadian(azimuthPointFour)) : 0),
                                      Math.Cos(Point.ToRadian(currentAzimuth))
                                      + Math.Cos(Point.ToRadian(nextAzimuth))
                                      + Math.Cos(Point.ToRadian(azimuthPointTwo))
                                      + (evaluationThree ? Math.Cos(Point.ToRadian(azimuthPointThree)) : 0)
                                      + (evaluationFour ? Math.Cos(Point.ToRadian(azimuthPointFour)) : 0));
                    // The next heading is blended only with the valid look-ahead headings, as a
                    // sum of unit vectors like the one above.
                    nextAzimuth = Math.Atan2(Math.Sin(Point.ToRadian(nextAzimuth))
                                      + (evaluationThree ? Math.Sin(Point.ToRadian(azimuthPointThree)) : 0)
                                      + (evaluationFour ? Math.Sin(Point.ToRadian(azimuthPointFour)) : 0),
                                      Math.Cos(Point.ToRadian(nextAzimuth))
                                      + (evaluationThree ? Math.Cos(Point.ToRadian(azimuthPointThree)) : 0)
                                      + (evaluationFour ? Math.Cos(Point.ToRadian(azimuthPointFour)) : 0));
                    deltaRotation = (Math.Atan((Math.Sin(currentAzimuth) + Math.Sin(nextAzimuth)) / Math.Cos(currentAzimuth) + Math.Cos(nextAzimuth)) + 0) % 360;
                    // The atan2 results are in radians. They are brought back to degrees in [0,
                    // 360).
                    currentAzimuth = ((Point.ToDegree(currentAzimuth) + 3600) % 360);
                    nextAzimuth = ((Point.ToDegree(nextAzimuth) + 3600) % 360);

                    if (!flagCurve)
                    {
                        flagCurve = true;
                    }

                    // Keeps the smoothed headings past the reset check below, unless they drift
                    // too far from the raw look-ahead.
                    generateNewJson = false;
                }

                // A gentle turn ends any curve count.
                numberOfSequentialCurvedEvents = 0;

                // Both edges are seeded with the same object the first time. The reference check
                // above relies on this until edges are computed.
                if (ReferenceEquals(referencePointRight, referencePointLeft) && referencePointLeft is null)
                {
                    referencePointRight = pointTwo;
                    referencePointLeft = pointTwo;
                }
            }
            else if (index == 0 || (ReferenceEquals(referencePointRight, referencePointLeft) && referencePointLeft is null))
            {
                // First point, or no edges yet. Both edges start at the next point.
                referencePointRight = pointTwo;
                referencePointLeft = pointTwo;
            }
            else if (!evaluationThree)
            {
                // An invalid look-ahead step resets the count instead of extending it.
                numberOfSequentialCurvedEvents = 0;
            }
            else if (index < points.Count - 3)
            {
                // A sharper turn with a valid look-ahead adds one curve step, except on the last
                // iteration.
                numberOfSequentialCurvedEvents += 1;
            }

            // Raw headings are used unless smoothing kept its result and the smoothed end heading
            // lies within 30 degrees of the raw look-ahead. The +540, %360, -180 maps the gap into
            // [-180, 180). For example, 10 against 350 gives 20, so the smoothed values stay.
            if (generateNewJson || Math.Abs((Math.Abs((nextAzimuth)) - Math.Abs(evaluationThree ? azimuthPointThree : azimuthPointTwo) + 540) % 360 - 180) > angleCorrectionThreshold)
            {
                currentAzimuth = azimuthPointTwo;
                nextAzimuth = evaluationThree ? azimuthPointThree : azimuthPointTwo;
                deltaRotation = 0;
            }

            // Bearings are clockwise from north, so minus 90 points to the left of travel and plus
            // 90 to the right. For example, 30 - 90 = -60, and with +3600 and %360 this becomes
            // 300.
            var firstLeftSharpBending = currentAzimuth - 90 + deltaRotation;
            firstLeftSharpBending = (firstLeftSharpBending + 3600) % 360;

            var firstRightSharpBending = nextAzimuth - 90 + deltaRotation;
            firstRightSharpBending = (firstRightSharpBending + 3600) % 360;

            var lastRightSharpBending = nextAzimuth + 90 + deltaRotation;
            lastRightSharpBending = (lastRightSharpBending + 3600) % 360;

            var lastLeftSharpBending = currentAzimuth + 90 + deltaRotation;
            lastLeftSharpBending = (lastLeftSharpBending + 3600) % 360;

            // The polygon is built from the edges left by the previous step. The edges are updated
            // only afterwards, so neighbouring polygons share an edge.
            var newPolyLine = PolylineToPolygon(
                deviceModel,
                sections,
                numOfSections!.Value,
                (double)implementLength,
                index,
                pointOne,
                pointTwo,
                centerPointLeft,
                centerPointRight,
                firstRightSharpBending,
                lastRightSharpBending,
                numberOfSequentialCurvedEvents,
                lastNumberOfSequentialCurvedEvents,
                referencePointLeft,
                referencePointRight,
                manufacturer
            );

            // First curve step: the side whose edge moves less between the start and end of the
            // step is the inner side, and its end point becomes the pivot.
            if (numberOfSequentialCurvedEvents == curveCounter)
            {
                #region " Selecting the nearest Centerpoint (Curve Module 1)"

                // How far the left edge moves over the step, compared below with how far the right
                // edge moves.
                var firstLeftDistanceBetweenSharp = Math.Abs(
                    Geo.GetDistance(
                        Geo.SetOffset(pointOne, firstHalfOfImplement, firstLeftSharpBending),
                        Geo.SetOffset(pointTwo, firstHalfOfImplement, firstRightSharpBending),
                        EnumDistanceType.METERS
                    )
                );

                var lastRightDistanceBetweenSharp = Math.Abs(
                    Geo.GetDistance(
                        Geo.SetOffset(pointOne, secondHalfOfImplement, lastLeftSharpBending),
                        Geo.SetOffset(pointTwo, secondHalfOfImplement, lastRightSharpBending),
                        EnumDistanceType.METERS
                    )
                );

                // The left edge moved farther, so the right side is inner and pivots. The pivot
                // and the left end point become the new edges.
                if (firstLeftDistanceBetweenSharp > lastRightDistanceBetweenSharp)
                {
                    centerPointRight = Geo.SetOffset(pointTwo, secondHalfOfImplement, lastRightSharpBending);
                    referencePointRight = centerPointRight;
                    referencePointLeft = Geo.SetOffset(pointTwo, firstHalfOfImplement, firstRightSharpBending);
                    centerPointLeft = null;
                }
                else
                {
                    centerPointLeft = Geo.SetOffset(pointTwo, firstHalfOfImplement, firstRightSharpBending);
                    referencePointLeft = centerPointLeft;
                    referencePointRight = Geo.SetOffset(pointTwo, secondHalfOfImplement, lastRightSharpBending);
                    centerPointRight = null;
                }

                // Lowers the curve test limit for the next steps. The test above restores it the
                // next time it passes.
                tempTempAngle = angleCorrectionThreshold;

                #endregion
            }
            else if (numberOfSequentialCurvedEvents > 1)
            {
                // Later curve steps keep the pivot fixed and move only the outer edge to the end
                // of the step.
                if (centerPointRight != null)
                {
                    referencePointLeft = Geo.SetOffset(pointTwo, firstHalfOfImplement, firstRightSharpBending);
                    referencePointRight = centerPointRight;
                }
                else
                {
                    referencePointRight = Geo.SetOffset(pointTwo, secondHalfOfImplement, lastRightSharpBending);
                    referencePointLeft = centerPointLeft;
                }
            }
            else
            {
                // No curve: both edges sit perpendicular to the heading at the end of the step.
                referencePointRight = Geo.SetOffset(pointTwo, secondHalfOfImplement, lastRightSharpBending);
                referencePointLeft = Geo.SetOffset(pointTwo, firstHalfOfImplement, firstRightSharpBending);
            }

            lastNumberOfSequentialCurvedEvents = numberOfSequentialCurvedEvents;

            // Only steps under 300 m, with TimeElapsed below 600, and with at least two ring
            // points are drawn. A null TimeElapsed also stops here.
            if (newPolyLine is null || newPolyLine.Count <= 1 || distanceCenterToPointTwo >= 300 || point.TimeElapsed is not < 600) continue;
            // A step after a point with TimeElapsed of 420 or more is not drawn.
            if (pointZero is not null && pointZero.TimeElapsed >= 420)
                continue;

            if (point.TransmissionReason == TransmissionReason.MACHINE_WORKING_EVENT)
            {
                // A polygon is drawn only when at least one section is on. A working event
                // without Sections draws nothing.
                if (point.Sections is not null && !point.Sections.All(x => !x))
                {
                    // The shared edges and counters have already been updated above, so skipped
                    // polygons still move the edges forward.
                    geoJson.AppendPolygon(newPolyLine, point);
                }
            }
            else if (point.TransmissionReason == TransmissionReason.MACHINE_IN_IDLE_EVENT || point.TransmissionReason == TransmissionReason.MACHINE_TURNED_OFF)
            {
                // Idle or turned-off points become a marker only after a wait of 300 or more.
                if (point.TimeElapsed >= 300)
                {
                    geoJson.AppendPoint(
                        pointOne,
                        point);
                }
            }
        }

        // The GeoJson holds the features in the order they were appended along the path.
        return geoJson;
    }

    /// <summary>
    /// Copies each field into a new object, so changing the copy's reason or flags leaves the
    /// source as it was. The Sections array is shared rather than cloned.
    /// </summary>
    private static PropertyLatLngData CopyContext(PropertyLatLngData source)
    {
        return new PropertyLatLngData
        {
            Lat = source.Lat,
            Lng = source.Lng,
            Speed = source.Speed,
            Rpm = source.Rpm,
            Network = source.Network,
            Alt = source.Alt,
            TimeElapsed = source.TimeElapsed,
            LocalPositionDateTime = source.LocalPositionDateTime,
            Sections = source.Sections,
            Flag = source.Flag,
            Maneuvering = source.Maneuvering,
            Working = source.Working,
            Dislocating = source.Dislocating,
            IgnitionOn = source.IgnitionOn,
            Moving = source.Moving,
            TransmissionReason = source.TransmissionReason
        };
    }

    /// <summary>
    /// A point counts as a displacement when it is maneuvering, or working with all sections off,
    /// or a dislocating, being-dislocated or accessory-key event. An empty Sections array counts as
    /// all off.
    /// </summary>
    private static bool IsDisplacement(PropertyLatLngData p)
    {
        if (p.Flag?.Maneuvering == true)
            return true;
        if (p.TransmissionReason == TransmissionReason.MACHINE_WORKING_EVENT &&
            p.Sections is not null &&
            p.Sections.All(x => !x))
            return true;
        return p.TransmissionReason is TransmissionReason.MACHINE_DISLOCATING_EVENT or TransmissionReason.MACHINE_BEING_DISLOCATED_EVENT or TransmissionReason.MACHINE_ACCESSORY_KEY_EVENT;
    }

    /// <summary>
    /// Builds the ring for one step. Sections split the implement into equal widths, and each run
    /// of consecutive active sections gives one band across the swath. angleTwo and angleThree are
    /// the left and right perpendiculars at nextPoint. With no active section it returns
    /// currentPoint three times.
    /// </summary>
    private static List<LatLngData> PolylineToPolygon(
    string deviceModel,
    bool[] sections,
    uint numOfSections,
    double implementLength,
    int polygonOrder,
    LatLngData currentPoint,
    LatLngData nextPoint,
    LatLngData centerPointLeft,
    LatLngData? centerPointRight,
    double angleTwo,
    double angleThree,
    uint turningCounter,
    uint lastTurningCounter,
    LatLngData referencePointLeft,
    LatLngData referencePointRight,
    EnumManufacturer manufacturer)
    {
        var coordinates = new List<LatLngData>();

        // Divided by 1000 to match the offsets Geo.SetOffset is given in Generate.
        implementLength /= 1000;

        // A Sections array overrides the count, which also keeps every index in the loop below
        // within bounds.
        if (sections is not null)
            numOfSections = (uint)sections.Count();

        // For example, 2.5 over 4 sections gives 0.000625 per section.
        var sectionDistance = implementLength / numOfSections;
        var firstHalfOfImplement = implementLength / 2;
        var secondHalfOfImplement = implementLength / 2;

        var sectionCounter = 0U;
        var leftSharpBending = 0.0;
        var centerLeft = 0.0;
        var centerRight = 0.0;
        var innerCenterLeft = 0.0;
        var innerCenterRight = 0.0;
        var rightSharpBending = 0.0;

        // Offsets are measured from the left edge: distance = section × sectionDistance. Run
        // starts go to leftSharpBending, centerLeft and centerRight. Run ends go to
        // innerCenterLeft, innerCenterRight and rightSharpBending.
        for (uint section = 0; section < numOfSections; section++)
        {
            // A run starts at an active section whose left neighbour is off, or at section 0.
            var anteriorWorking = (sections is not null && sections[section]) &&
                     (
                         (section == 0) ||
                         (section > 0 && sections is not null && !sections[section - 1])
                     );

            // A run ends at an inactive section whose left neighbour is on. The end offset is this
            // section's left side.
            var actualWorking = (section > 0 && sections is not null && sections[section - 1]) &&
                    ((sections is not null) && !sections[section]);

            // A run that reaches the last section ends at the far edge, one section width further.
            var lastWorking = section == numOfSections - 1 &&
                    ((sections is not null) && sections[section]);

            var distance = section * sectionDistance;

            if (anteriorWorking)
            {
                sectionCounter += 1;

                // For example, with sections [on, on, off, on] and width 0.000625: run 1 starts at
                // 0 and ends at 0.00125, and run 2 starts at 0.001875 and ends at the edge,
                // 0.0025.
                if (sectionCounter == 1)
                {
                    leftSharpBending = distance;
                }
                else if (sectionCounter == 2)
                {
                    centerLeft = distance;
                }
                else
                {
                    centerRight = distance;
                }
            }

            if (actualWorking)
            {
                // Whether centerLeft is still 0 tells which run is ending: the first, the second,
                // or a later one.
                if (centerLeft == 0)
                {
                    innerCenterLeft = distance;
                }
                else if (centerRight == 0)
                {
                    innerCenterRight = distance;
                }
                else
                {
                    rightSharpBending = distance;
                }
            }

            if (lastWorking)
            {
                if (centerLeft == 0)
                {
                    innerCenterLeft = distance + sectionDistance;
                }
                else if (centerRight == 0)
                {
                    innerCenterRight = distance + sectionDistance;
                }
                else
                {
                    rightSharpBending = distance + sectionDistance;
                }
            }
        }

        // Without any run the fallback ring below is returned. Generate draws working polygons
        // only when a section is on, so that ring is never drawn as a polygon.
        if (sectionCounter >= 1)
        {
            #region (Right Side)

            // Curve shape: used mid-curve (more than one curve step) or on the step where the
            // count has just dropped back to 0.
            if (turningCounter > 1 || (lastTurningCounter != turningCounter && turningCounter == 0))
            {
                if (centerPointRight is not null)
                {
                    // Right pivot: offsets are taken from the right edge as implementLength minus
                    // the left-edge offset, fanned from the pivot towards the previous left edge.
                    coordinates.Add(Geo.SetOffset(centerPointRight, implementLength - innerCenterLeft, NormalizedAngleDirection(centerPointRight, referencePointLeft, false)));
                    coordinates.Add(Geo.SetOffset(centerPointRight, implementLength - leftSharpBending, NormalizedAngleDirection(centerPointRight, referencePointLeft, false)));

                    // When the curve ends, the front of each band lies on the straight cross-line
                    // at nextPoint, running from its left edge to its right edge. Mid-curve, the
                    // front is another fan from the pivot.
                    if (turningCounter == 0)
                    {
                        coordinates.Add(Geo.SetOffset(Geo.SetOffset(nextPoint, secondHalfOfImplement, angleTwo), leftSharpBending, NormalizedAngleDirection(Geo.SetOffset(nextPoint, secondHalfOfImplement, angleTwo), Geo.SetOffset(nextPoint, firstHalfOfImplement, angleThree), false)));
                        coordinates.Add(Geo.SetOffset(Geo.SetOffset(nextPoint, secondHalfOfImplement, angleTwo), innerCenterLeft, NormalizedAngleDirection(Geo.SetOffset(nextPoint, secondHalfOfImplement, angleTwo), Geo.SetOffset(nextPoint, firstHalfOfImplement, angleThree), false)));
                    }
                    else
                    {
                        coordinates.Add(Geo.SetOffset(centerPointRight, implementLength - leftSharpBending, NormalizedAngleDirection(centerPointRight, Geo.SetOffset(nextPoint, secondHalfOfImplement, angleTwo), false)));
                        coordinates.Add(Geo.SetOffset(centerPointRight, implementLength - innerCenterLeft, NormalizedAngleDirection(centerPointRight, Geo.SetOffset(nextPoint, secondHalfOfImplement, angleTwo), false)));
                    }

                    coordinates.Add(Geo.SetOffset(centerPointRight, implementLength - innerCenterLeft, NormalizedAngleDirection(centerPointRight, referencePointLeft, false)));

                    // The second and third runs add their own loops in the same way, each
                    // returning to its start point.
                    if (sectionCounter >= 2)
                    {
                        coordinates.Add(Geo.SetOffset(centerPointRight, implementLength - innerCenterRight, NormalizedAngleDirection(centerPointRight, referencePointLeft, false)));
                        coordinates.Add(Geo.SetOffset(centerPointRight, implementLength - centerLeft, NormalizedAngleDirection(centerPointRight, referencePointLeft, false)));

                        if (turningCounter == 0)
                        {
                            coordinates.Add(Geo.SetOffset(Geo.SetOffset(nextPoint, secondHalfOfImplement, angleTwo), centerLeft, NormalizedAngleDirection(Geo.SetOffset(nextPoint, secondHalfOfImplement, angleTwo), Geo.SetOffset(nextPoint, firstHalfOfImplement, angleThree), false)));
                            coordinates.Add(Geo.SetOffset(Geo.SetOffset(nextPoint, secondHalfOfImplement, angleTwo), innerCenterRight, NormalizedAngleDirection(Geo.SetOffset(nextPoint, secondHalfOfImplement, angleTwo), Geo.SetOffset(nextPoint, firstHalfOfImplement, angleThree), false)));
                        }
                        else
                        {
                            coordinates.Add(Geo.SetOffset(centerPointRight, implementLength - centerLeft, NormalizedAngleDirection(centerPointRight, Geo.SetOffset(nextPoint, secondHalfOfImplement, angleTwo), false)));
                            coordinates.Add(Geo.SetOffset(centerPointRight, implementLength - innerCenterRight, NormalizedAngleDirection(centerPointRight, Geo.SetOffset(nextPoint, secondHalfOfImplement, angleTwo), false)));
                        }

                        coordinates.Add(Geo.SetOffset(centerPointRight, implementLength - innerCenterRight, NormalizedAngleDirection(centerPointRight, referencePointLeft, false)));
                    }

                    if (sectionCounter == 3)
                    {
                        coordinates.Add(Geo.SetOffset(centerPointRight, implementLength - rightSharpBending, NormalizedAngleDirection(centerPointRight, referencePointLeft, false)));
                        coordinates.Add(Geo.SetOffset(centerPointRight, implementLength - centerRight, NormalizedAngleDirection(centerPointRight, referencePointLeft, false)));
                        if (turningCounter == 0)
                        {
                            coordinates.Add(Geo.SetOffset(Geo.SetOffset(nextPoint, secondHalfOfImplement, angleTwo), centerRight, NormalizedAngleDirection(Geo.SetOffset(nextPoint, secondHalfOfImplement, angleTwo), Geo.SetOffset(nextPoint, firstHalfOfImplement, angleThree), false)));
                            coordinates.Add(Geo.SetOffset(Geo.SetOffset(nextPoint, secondHalfOfImplement, angleTwo), rightSharpBending, NormalizedAngleDirection(Geo.SetOffset(nextPoint, secondHalfOfImplement, angleTwo), Geo.SetOffset(nextPoint, firstHalfOfImplement, angleThree), false)));
                        }
                        else
                        {
                            coordinates.Add(Geo.SetOffset(centerPointRight, implementLength - centerRight, NormalizedAngleDirection(centerPointRight, Geo.SetOffset(nextPoint, secondHalfOfImplement, angleTwo), false)));
                            coordinates.Add(Geo.SetOffset(centerPointRight, implementLength - rightSharpBending, NormalizedAngleDirection(centerPointRight, Geo.SetOffset(nextPoint, secondHalfOfImplement, angleTwo), false)));
                        }

                        coordinates.Add(Geo.SetOffset(centerPointRight, implementLength - rightSharpBending, NormalizedAngleDirection(centerPointRight, referencePointLeft, false)));
                    }
                }
                else
                {
                    // Left pivot: offsets are taken straight from the pivot towards the previous
                    // right edge, and forward towards nextPoint's right edge.
                    coordinates.Add(Geo.SetOffset(centerPointLeft, leftSharpBending, NormalizedAngleDirection(centerPointLeft, referencePointRight, false)));
                    coordinates.Add(Geo.SetOffset(centerPointLeft, innerCenterLeft, NormalizedAngleDirection(centerPointLeft, referencePointRight, false)));

                    // When the curve has just ended, the front edge follows the cross-line at
                    // nextPoint, as in the right-pivot branch.
                    if (turningCounter == 0)
                    {
                        coordinates.Add(Geo.SetOffset(Geo.SetOffset(nextPoint, secondHalfOfImplement, angleTwo), innerCenterLeft, NormalizedAngleDirection(Geo.SetOffset(nextPoint, secondHalfOfImplement, angleTwo), Geo.SetOffset(nextPoint, firstHalfOfImplement, angleThree), false)));
                        coordinates.Add(Geo.SetOffset(Geo.SetOffset(nextPoint, secondHalfOfImplement, angleTwo), leftSharpBending, NormalizedAngleDirection(Geo.SetOffset(nextPoint, secondHalfOfImplement, angleTwo), Geo.SetOffset(nextPoint, firstHalfOfImplement, angleThree), false)));
                    }
                    else
                    {
                        coordinates.Add(Geo.SetOffset(centerPointLeft, innerCenterLeft, NormalizedAngleDirection(centerPointLeft, Geo.SetOffset(nextPoint, firstHalfOfImplement, angleThree), false)));
                        coordinates.Add(Geo.SetOffset(centerPointLeft, leftSharpBending, NormalizedAngleDirection(centerPointLeft, Geo.SetOffset(nextPoint, firstHalfOfImplement, angleThree), false)));
                    }

                    coordinates.Add(Geo.SetOffset(centerPointLeft, leftSharpBending, NormalizedAngleDirection(centerPointLeft, referencePointRight, false)));

                    if (sectionCounter >= 2)
                    {
                        coordinates.Add(Geo.SetOffset(centerPointLeft, centerLeft, NormalizedAngleDirection(centerPointLeft, referencePointRight, false)));
                        coordinates.Add(Geo.SetOffset(centerPointLeft, innerCenterRight, NormalizedAngleDirection(centerPointLeft, referencePointRight, false)));
                        if (turningCounter == 0)
                        {
                            coordinates.Add(Geo.SetOffset(Geo.SetOffset(nextPoint, secondHalfOfImplement, angleTwo), innerCenterRight, NormalizedAngleDirection(Geo.SetOffset(nextPoint, secondHalfOfImplement, angleTwo), Geo.SetOffset(nextPoint, firstHalfOfImplement, angleThree), false)));
                            coordinates.Add(Geo.SetOffset(Geo.SetOffset(nextPoint, secondHalfOfImplement, angleTwo), centerLeft, NormalizedAngleDirection(Geo.SetOffset(nextPoint, secondHalfOfImplement, angleTwo), Geo.SetOffset(nextPoint, firstHalfOfImplement, angleThree), false)));
                        }
                        else
                        {
                            coordinates.Add(Geo.SetOffset(centerPointLeft, innerCenterRight, NormalizedAngleDirection(centerPointLeft, Geo.SetOffset(nextPoint, firstHalfOfImplement, angleThree), false)));
                            coordinates.Add(Geo.SetOffset(centerPointLeft, centerLeft, NormalizedAngleDirection(centerPointLeft, Geo.SetOffset(nextPoint, firstHalfOfImplement, angleThree), false)));
                        }

                        coordinates.Add(Geo.SetOffset(centerPointLeft, centerLeft, NormalizedAngleDirection(centerPointLeft, referencePointRight, false)));
                    }

                    if (sectionCounter == 3)
                    {
                        coordinates.Add(Geo.SetOffset(centerPointLeft, centerRight, NormalizedAngleDirection(centerPointLeft, referencePointRight, false)));
                        coordinates.Add(Geo.SetOffset(centerPointLeft, rightSharpBending, NormalizedAngleDirection(centerPointLeft, referencePointRight, false)));
                        if (turningCounter == 0)
                        {
                            coordinates.Add(Geo.SetOffset(Geo.SetOffset(nextPoint, secondHalfOfImplement, angleTwo), rightSharpBending, NormalizedAngleDirection(Geo.SetOffset(nextPoint, secondHalfOfImplement, angleTwo), Geo.SetOffset(nextPoint, firstHalfOfImplement, angleThree), false)));
                            coordinates.Add(Geo.SetOffset(Geo.SetOffset(nextPoint, secondHalfOfImplement, angleTwo), centerRight, NormalizedAngleDirection(Geo.SetOffset(nextPoint, secondHalfOfImplement, angleTwo), Geo.SetOffset(nextPoint, firstHalfOfImplement, angleThree), false)));
                        }
                        else
                        {
                            coordinates.Add(Geo.SetOffset(centerPointLeft, rightSharpBending, NormalizedAngleDirection(centerPointLeft, Geo.SetOffset(nextPoint, firstHalfOfImplement, angleThree), false)));
                            coordinates.Add(Geo.SetOffset(centerPointLeft, centerRight, NormalizedAngleDirection(centerPointLeft, Geo.SetOffset(nextPoint, firstHalfOfImplement, angleThree), false)));
                        }

                        coordinates.Add(Geo.SetOffset(centerPointLeft, centerRight, NormalizedAngleDirection(centerPointLeft, referencePointRight, false)));
                    }
                }
            }

            #endregion

            #region (Long Straight Line)

            else if (polygonOrder > 0)
            {
                // Straight step after the first point: each band is a closed quad, with its back
                // on the line between the previous edges and its front on the cross-line at
                // nextPoint.
                coordinates.Add(Geo.SetOffset(referencePointLeft, leftSharpBending, NormalizedAngleDirection(referencePointLeft, referencePointRight, false)));
                coordinates.Add(Geo.SetOffset(Geo.SetOffset(nextPoint, secondHalfOfImplement, angleTwo), leftSharpBending, NormalizedAngleDirection(Geo.SetOffset(nextPoint, secondHalfOfImplement, angleTwo), Geo.SetOffset(nextPoint, firstHalfOfImplement, angleThree), false)));
                coordinates.Add(Geo.SetOffset(Geo.SetOffset(nextPoint, secondHalfOfImplement, angleTwo), innerCenterLeft, NormalizedAngleDirection(Geo.SetOffset(nextPoint, secondHalfOfImplement, angleTwo), Geo.SetOffset(nextPoint, firstHalfOfImplement, angleThree), false)));
                coordinates.Add(Geo.SetOffset(referencePointLeft, innerCenterLeft, NormalizedAngleDirection(referencePointLeft, referencePointRight, false)));
                coordinates.Add(Geo.SetOffset(referencePointLeft, leftSharpBending, NormalizedAngleDirection(referencePointLeft, referencePointRight, false)));

                if (sectionCounter >= 2)
                {
                    coordinates.Add(Geo.SetOffset(referencePointLeft, centerLeft, NormalizedAngleDirection(referencePointLeft, referencePointRight, false)));
                    coordinates.Add(Geo.SetOffset(Geo.SetOffset(nextPoint, secondHalfOfImplement, angleTwo), centerLeft, NormalizedAngleDirection(Geo.SetOffset(nextPoint, secondHalfOfImplement, angleTwo), Geo.SetOffset(nextPoint, firstHalfOfImplement, angleThree), false)));
                    coordinates.Add(Geo.SetOffset(Geo.SetOffset(nextPoint, secondHalfOfImplement, angleTwo), innerCenterRight, NormalizedAngleDirection(Geo.SetOffset(nextPoint, secondHalfOfImplement, angleTwo), Geo.SetOffset(nextPoint, firstHalfOfImplement, angleThree), false)));
                    coordinates.Add(Geo.SetOffset(referencePointLeft, innerCenterRight, NormalizedAngleDirection(referencePointLeft, referencePointRight, false)));
                    coordinates.Add(Geo.SetOffset(referencePointLeft, centerLeft, NormalizedAngleDirection(referencePointLeft, referencePointRight, false)));
                }

                if (sectionCounter == 3)
                {
                    coordinates.Add(Geo.SetOffset(referencePointLeft, centerRight, NormalizedAngleDirection(referencePointLeft, referencePointRight, false)));
                    coordinates.Add(Geo.SetOffset(Geo.SetOffset(nextPoint, secondHalfOfImplement, angleTwo), centerRight, NormalizedAngleDirection(Geo.SetOffset(nextPoint, secondHalfOfImplement, angleTwo), Geo.SetOffset(nextPoint, firstHalfOfImplement, angleThree), false)));
                    coordinates.Add(Geo.SetOffset(Geo.SetOffset(nextPoint, secondHalfOfImplement, angleTwo), rightSharpBending, NormalizedAngleDirection(Geo.SetOffset(nextPoint, secondHalfOfImplement, angleTwo), Geo.SetOffset(nextPoint, firstHalfOfImplement, angleThree), false)));
                    coordinates.Add(Geo.SetOffset(referencePointLeft, rightSharpBending, NormalizedAngleDirection(referencePointLeft, referencePointRight, false)));
                    coordinates.Add(Geo.SetOffset(referencePointLeft, centerRight, NormalizedAngleDirection(referencePointLeft, referencePointRight, false)));
                }
            }

            #endregion

            else
            {
                // First point: Generate has just set both edges to nextPoint, so only the first
                // run is drawn, as a narrow shape from nextPoint to the front band.
                coordinates.Add(referencePointLeft);
                coordinates.Add(Geo.SetOffset(Geo.SetOffset(nextPoint, secondHalfOfImplement, angleTwo), leftSharpBending, NormalizedAngleDirection(Geo.SetOffset(nextPoint, secondHalfOfImplement, angleTwo), Geo.SetOffset(nextPoint, firstHalfOfImplement, angleThree), false)));
                coordinates.Add(Geo.SetOffset(Geo.SetOffset(nextPoint, secondHalfOfImplement, angleTwo), innerCenterLeft, NormalizedAngleDirection(Geo.SetOffset(nextPoint, secondHalfOfImplement, angleTwo), Geo.SetOffset(nextPoint, firstHalfOfImplement, angleThree), false)));
                coordinates.Add(referencePointRight);
                coordinates.Add(referencePointLeft);
            }
        }
        else
        {
            // No active section gives a degenerate ring: one point, closed below into three.
            coordinates.Add(currentPoint);
            coordinates.Add(currentPoint);
        }

        // Closing is checked by reference, so a last point equal in value to the first but a
        // different object still gets the first point appended.
        if (!ReferenceEquals(coordinates[0], coordinates[^1]))
        {
            coordinates.Add(coordinates[0]);
        }

        // The shape check reads indexes up to 4, so it runs only on rings with more than five
        // points.
        if (coordinates.Count > 5)
        {
            coordinates = NormalizePolygonShape(coordinates, currentPoint, nextPoint);
        }

        return coordinates;
    }

    /// <summary>
    /// Initial great-circle bearing from one point to another, in degrees. For example, from (0,0)
    /// to (0,1) gives 90, and the reverse gives 270. With valueBased false the result is in [0,
    /// 360). With valueBased true it is the absolute value, at most 180.
    /// </summary>
    private static double NormalizedAngleDirection(LatLngData from, LatLngData to, bool valueBased)
    {
        // A null end falls back to a copy of the start, and vice versa, so a missing point gives a
        // bearing of 0 rather than an exception.
        to ??= new LatLngData { Lat = from?.Lat ?? 0, Lng = from?.Lng ?? 0 };
        from ??= new LatLngData { Lat = to.Lat, Lng = to.Lng };

        // latitudeRadian and longitudeRadian hold the east and north components of the bearing
        // formula. The names read the other way round.
        var diffLng = Point.ToRadian(to.Lng) - Point.ToRadian(from.Lng);
        var latitudeRadian = Math.Sin(diffLng) * Math.Cos(Point.ToRadian(to.Lat));
        var longitudeRadian = Math.Cos(Point.ToRadian(from.Lat)) *
                Math.Sin(Point.ToRadian(to.Lat)) - Math.Sin(Point.ToRadian(from.Lat)) *
                Math.Cos(Point.ToRadian(to.Lat)) * Math.Cos(diffLng);

        return valueBased
               ? Math.Abs(Point.ToDegree(Math.Atan2(latitudeRadian, longitudeRadian))) % 360
               : (Point.ToDegree(Math.Atan2(latitudeRadian, longitudeRadian)) + 3600) % 360;
    }

    /// <summary>
    /// Tries to undo crossed vertices in the first band of the ring by comparing the areas
    /// Geo.GetAreaSize returns for small edits of copies. The input list itself is never changed.
    /// </summary>
    private static List<LatLngData> NormalizePolygonShape(List<LatLngData> polygon, LatLngData current, LatLngData next)
    {
        var poly = Geo.GetAreaSize(polygon);
        // Length of the step in metres, used below to decide whether the swap search runs.
        var mbrDist = Geo.GetDistance(current, next, EnumDistanceType.METERS);

        var coordinates = polygon.ToList();

        // Variant one moves vertex 3 onto vertex 2, and variant two moves vertex 1 onto vertex 0,
        // each on a fresh copy.
        coordinates[3] = coordinates[2];
        var areaSwapOne = Geo.GetAreaSize(coordinates);

        coordinates = polygon.ToList();

        coordinates[1] = coordinates[0];

        var areaSwapTwo = Geo.GetAreaSize(coordinates);

        // Swaps are considered only when collapsing a vertex would give a larger area than the
        // ring as built.
        if (poly < areaSwapOne || poly < areaSwapTwo)
        {
            // The swap search runs only for steps under 14 m or over 46 m, or when the area is
            // under 5.
            if (mbrDist is < 14 or > 46 || poly < 5)
            {
                var i = 1;
                LatLngData aux = new();
                var areaSwap = 0.0;
                // Swaps vertices 1 and 2, then, if the area is still below variant two's, swaps 2
                // and 3 on a fresh copy instead. i ends one past the last pair swapped.
                for (; i != 3 && areaSwap < areaSwapTwo; i++)
                {
                    coordinates = polygon.ToList();

                    aux = coordinates[i];
                    coordinates[i] = coordinates[i + 1];
                    coordinates[i + 1] = aux;

                    areaSwap = Geo.GetAreaSize(coordinates);
                }

                // The last swapped copy becomes the candidate result before one more swap is tried
                // on top of it.
                polygon = coordinates.ToList();

                // Also swaps the pair at i and i + 1. For example, after swapping 1 and 2 it swaps
                // 2 and 3 as well.
                aux = coordinates[i];
                coordinates[i] = coordinates[i + 1];
                coordinates[i + 1] = aux;

                // The extra swap is kept only if it gives a larger area than the candidate.
                if (Geo.GetAreaSize(coordinates) > Geo.GetAreaSize(polygon))
                {
                    polygon = coordinates;
                }
            }
        }

        return polygon;
    }
}
