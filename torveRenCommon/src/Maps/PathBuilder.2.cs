/*
 * Turns an ordered list of machine telemetry samples into GeoJson points, line strings for
 * turning, manoeuvring and displacement runs, and polygons for the strip a working implement
 * covers. Generate walks the samples once, picks a branch from each sample's TransmissionReason
 * and Flag, and carries state between iterations (smoothed headings, a turn counter, pivot and
 * edge points, pending-point buffers) that a working run resets. Each working step calls
 * PolylineToPolygon, which offsets the current and next positions sideways per active section run
 * along NormalizedAngleDirection bearings and may reorder vertices through NormalizePolygonShape.
 * Buffered strip polygons flush when the run ends, the reason changes or the walk finishes.
 */
using _torveRen.Common.Data.General;
using static _torveRen.Common.Domain.DeviceMessage;
using static _torveRen.Common.Domain.DeviceMessageNew;
using _torveRen.Common.Enumerator;
using static _torveRen.Common.Enumerator.Telemetry;
using _torveRen.Common.Utilities;

using System;
using System.Collections.Generic;
using System.Linq;

namespace _torveRen.Common.Maps;

/// <summary>
/// Holds no fields, so every call to Generate starts from fresh local state; the tuning values
/// below are compile-time constants shared by all calls.
/// </summary>
public static class PathBuilder
{
    /// <summary>
    /// Heading-change limit, in degrees, that angleEvent starts at; Generate narrows angleEvent to
    /// angleCorrectionThreshold on the first turning step and restores this value on the next step
    /// whose heading test passes.
    /// </summary>
    private const double initialAngle = 55;
    /// <summary>
    /// Used three ways: as the narrowed angleEvent (through angleDegree), as the largest heading
    /// change for which headings are blended, and as the gap between sumPolygon and the fresh
    /// bearing beyond which the smoothed headings are discarded.
    /// </summary>
    private const double angleCorrectionThreshold = 30;
    /// <summary>
    /// Value of counterL that marks the first step of a turn; it also selects the first section run
    /// in PolylineToPolygon, and curveCounter + 1 (2) is the fewest points a turning line string
    /// needs.
    /// </summary>
    private const int curveCounter = 1;

    /// <summary>
    /// MÉTODO PARA CRIAR UM GEOJSON COM OS TRAÇOS DOS PONTOS PASSADOS POR PARÂMETRO, ENVIA O NOME
    /// DA MÁQUINA, O TIPO E TAMANHO DO IMPLEMENTO (EM METROS) E UMA LISTA DE PONTOS QUE FORMAM O TRAÇO
    /// </summary>
    /// <param name="points">Lista de coordenadas que definirão os pontos de origem e destino do traço que será criado</param>
    /// <param name="deviceModel">Nome da máquina que possui os pontos</param>
    /// <param name="deviceSubType">Sub-tipo da máquina que possui os pontos</param>
    /// <param name="manufacturer">Fabricante da máquina que possui os pontos</param>
    /// <param name="numOfSections">Número de seções/bicos do(s) implemento(s)</param>
    /// <param name="implementLength">Tamanho do implemento (em metros)</param>
    /// <returns>GeoJson que conterá o traço dos pontos passados por parâmetro</returns>
    public static GeoJson Generate(
        List<PropertyLatLngData> points,
        string deviceModel,
        EnumFipeSubType deviceSubType,
        EnumManufacturer manufacturer,
        uint? numOfSections = null,
        double? implementLength = null)
    {
        #region Variables Initialization

        // A null section count or implement length falls back to one section of 2.5 m.
        numOfSections ??= 1;
        implementLength ??= 2.5;

        // Removes head-pack samples from the caller's own list, so the caller sees the shorter
        // list afterwards and every index below refers to the filtered list; Generate also writes
        // Flag values (Dislocating, Moving) on some of these samples.
        points.RemoveAll(x => x.TransmissionReason == TransmissionReason.GALILEO_HEAD_PACK_EVENT);

        // maneuveringPoints is shared by the turning branch, the displacement branch and the
        // head-pack case, so points one branch leaves behind can be drawn by another;
        // reverseMovingPoints holds only manoeuvring samples; linestring collects the parked
        // dislocating samples.
        List<LatLngData> linestring = new(),
            maneuveringPoints = new(),
            reverseMovingPoints = new();
        // Parallel lists: the polygon at index k of areasOfWork is drawn with the sample at index
        // k of propertiesOfWork, so they are added to and cleared together everywhere.
        List<List<LatLngData>> areasOfWork = new();
        List<PropertyLatLngData> propertiesOfWork = new();
        GeoJson geoJson = new();
        // sumH and sumPolygon carry the smoothed travel headings, in degrees, from one iteration
        // to the next; spaceBetweenPoints is the shortest step in metres that a non-Galileo
        // machine draws.
        double sumH = 0, spaceBetweenPoints = 2, sumPolygon = 0;
        // counterL counts consecutive steps treated as turning; lastTurningCounter keeps the value
        // from the previous drawn step so PolylineToPolygon can spot the step where a turn ends
        // (counter back at 0 after a nonzero value).
        uint lastTurningCounter = 0, counterL = 0;
        double deltaAlt = 0, accumAltIdle = 0;
        // While turning, one of centerPointLeft and centerPointRight holds the pivot on the side
        // whose edge travels less and the other is null; referencePointLeft and
        // referencePointRight are the two strip edges carried from the last step and form the
        // trailing edge of the next polygon.
        LatLngData? centerPointLeft = null, centerPointRight = null, referencePointLeft = null, referencePointRight = null;
        bool needDobleCompare = false;
        // angleEvent is the heading-change limit for the current step (55 normally, 30 right after
        // a turn starts); innerAngle is an extra rotation added to the perpendicular bearings, set
        // by a blend and 0 otherwise.
        double angleEvent = initialAngle, innerAngle = 0;
        // The metre width divided by 1000 and halved: with the default 2.5 m each half is 2.5 /
        // 1000 / 2 = 0.00125; both halves are equal and serve as the Geo.SetOffset distance for
        // the strip edges.
        double halfImplementLength = (implementLength.Value / 1000) / 2, 
            halfStandardImplementLength = (implementLength.Value / 1000) / 2;

        // With a spacing of 0 the short-step filter below never drops a tractor sample, since no
        // distance is below zero.
        if (deviceSubType == EnumFipeSubType.TRATOR)
            spaceBetweenPoints = 0;

        double angleDegree = angleCorrectionThreshold;

        #endregion

        // Visits every sample; reads of points[i + 1] and points[i + 2] are guarded near the end.
        for (int i = 0; i < points.Count; i++)
        {

            PropertyLatLngData currentPoint = points[i];
            LatLngData current = new() { Lat = currentPoint?.Lat ?? 0, Lng = currentPoint?.Lng ?? 0 };

            bool isWorkingEvent = currentPoint.TransmissionReason == TransmissionReason.MACHINE_WORKING_EVENT;
            // A change of TransmissionReason between neighbours closes any pending working strip,
            // sending its polygons with three or more vertices to the output before the new reason
            // is handled.
            if (i > 0 && points[i - 1].TransmissionReason != currentPoint.TransmissionReason)
            {
                if (areasOfWork.Count > 0)
                {
                    foreach (List<LatLngData> workArea in areasOfWork)
                    {
                        if (workArea.Count > 2)
                        {
                            // IndexOf compares list references, and each buffered polygon is a
                            // distinct list, so the index finds the matching entry in
                            // propertiesOfWork.
                            int index = areasOfWork.IndexOf(workArea);
                            PropertyLatLngData properties = propertiesOfWork[index];
                            geoJson.AppendPolygon(workArea, properties);
                        }
                    }

                    areasOfWork.Clear();
                    propertiesOfWork.Clear();
                }

                // Entering a working run drops the earlier smoothed headings, turn counts and edge
                // points, so the first working polygon is built from scratch instead of continuing
                // an older strip.
                if (currentPoint.TransmissionReason == TransmissionReason.MACHINE_WORKING_EVENT)
                {
                    //clear trace
                    referencePointLeft = null;
                    referencePointRight = null;
                    centerPointLeft = null;
                    centerPointRight = null;

                    counterL = 0;
                    lastTurningCounter = 0;

                    needDobleCompare = false;

                    innerAngle = 0;
                    sumH = 0;
                    sumPolygon = 0;
                }
            }

            // An unset Maneuvering flag counts as not manoeuvring; TransmissionReason.Value needs
            // every sample to carry a reason.
            bool isManeuvering = currentPoint.Flag.Maneuvering ?? false;
            bool isDisplaceEvent = IsDisplacementEvent(currentPoint.TransmissionReason.Value);
            bool isTurning = currentPoint.TransmissionReason == TransmissionReason.MACHINE_ACCESSORY_KEY_EVENT;

            // A valid displacement sample has one of the three displacement reasons and is not
            // manoeuvring.
            bool isWorkingEventValid = isDisplaceEvent && !isManeuvering && !isWorkingEvent;

            bool isLastPoint = i == points.Count - 1;
            bool isNotLastPoint = i < points.Count - 1;

            // The branches are tested in order and a sample takes only the first that matches:
            // parked dislocating, accessory key (turning), manoeuvring, displacement, ignition,
            // then any other timed sample that is not last. Here a dislocating sample explicitly
            // marked not manoeuvring and not moving, with no Dislocating value, is set aside
            // without drawing.
            if (currentPoint.TransmissionReason == TransmissionReason.MACHINE_DISLOCATING_EVENT
                && currentPoint.Flag.Maneuvering == false
                && currentPoint.Flag.Dislocating == null
                && currentPoint.Flag.Moving == false)
            {
                linestring.Add(current);
                continue;
            }
            else if (isTurning)
            {
                maneuveringPoints.Add(current);

                // Turning samples keep accumulating until the next sample has a displacement
                // reason or the list ends; only then is the run drawn as one line string with the
                // current sample's properties.
                if (i != points.Count - 1 &&
                    !IsDisplacementEvent(points[i + 1].TransmissionReason.Value))
                    continue;

                // Fewer than two points cannot form a line, so a lone turning sample is dropped
                // when the buffer is cleared below.
                if (maneuveringPoints.Count >= curveCounter + 1)
                {
                    List<LatLngData> processedManeuverPoints = RemoveConsecutiveDuplicates(maneuveringPoints);
                    geoJson.AppendLineString(processedManeuverPoints, currentPoint);
                }

                maneuveringPoints.Clear();

                continue;
            }
            else if (isManeuvering)
            {
                // A manoeuvring sample ends any working strip, flushing its polygons first.
                if (isManeuvering && areasOfWork.Count > 0)
                {
                    foreach (List<LatLngData> workArea in areasOfWork)
                    {
                        if (workArea.Count > 2)
                        {
                            int index = areasOfWork.IndexOf(workArea);
                            PropertyLatLngData properties = propertiesOfWork[index];
                            geoJson.AppendPolygon(workArea, properties);
                        }
                    }

                    areasOfWork.Clear();
                    propertiesOfWork.Clear();
                }

                // Either way a stretch whose previous sample was not manoeuvring starts with only
                // this sample; when old points had to be discarded, the end-of-stretch check is
                // skipped for this sample.
                if (reverseMovingPoints.Count == 0 && i > 0)
                {
                    //Free reverseMovingPoints of old GPS points;
                    if (!(points[i - 1].Flag?.Maneuvering ?? false) || reverseMovingPoints.Count > 0)
                        reverseMovingPoints.Clear();
                }
                else if (reverseMovingPoints.Count > 0 && i > 0 && !(points[i - 1].Flag?.Maneuvering ?? false))
                {
                    //REVERSE MANOUVERING EVENT BEING CREATED
                    //Free reverseMovingPoints of old GPS points;
                    //Append last point to reverseMovingPoints so we know when to end the linestring;
                    reverseMovingPoints.Clear();
                    reverseMovingPoints.Add(current);
                    continue;
                }

                reverseMovingPoints.Add(current);

                //If last point or there is a point right after then the event is over and the transition may be closed.
                bool reverseMovingPointsEnds = false;
                if (i == points.Count - 1)
                {
                    reverseMovingPointsEnds = true;
                }
                else if (points[i + 1].Flag?.Maneuvering == false)
                {
                    reverseMovingPointsEnds = true;
                }
                else
                {
                    LatLngData nextReverseMovingPoint = new() { Lat = points[i + 1].Lat, Lng = points[i + 1].Lng };

                    // A jump of more than 80 m to the next manoeuvring sample also closes the
                    // stretch: samples 20 m apart keep collecting, while a 95 m gap draws what was
                    // gathered and the next sample starts a new buffer.
                    reverseMovingPointsEnds =
                        Geo.GetDistance(current, nextReverseMovingPoint, EnumDistanceType.METERS) > 80;
                }

                //If the points are valid.. Draw
                if (reverseMovingPointsEnds && reverseMovingPoints.Count >= 2)
                {
                    // Duplicates are removed first so no zero-length segment is drawn; each
                    // consecutive pair then becomes its own two-point line string, e.g. A, A, B, C
                    // gives segments A–B and B–C.
                    List<LatLngData> processedReverseMovingPoints = RemoveConsecutiveDuplicates(reverseMovingPoints);

                    for (int s = 0; s < processedReverseMovingPoints.Count - 1; s++)
                    {
                        List<LatLngData> segment = new List<LatLngData>
                        {
                            processedReverseMovingPoints[s], processedReverseMovingPoints[s + 1]
                        };

                        // A segment takes the properties of the first sample in the list whose
                        // latitude and longitude are both within 1e-6 of the segment's start,
                        // scanning the whole list; the current sample is used when none is that
                        // close.
                        PropertyLatLngData? segmentProperties = FindPropertiesForPoint(
                            processedReverseMovingPoints[s], points, currentPoint);

                        geoJson.AppendLineString(segment, segmentProperties);
                    }

                    reverseMovingPoints.Clear();
                }
            }
            else if (isWorkingEventValid)
            {
                if (isWorkingEventValid && areasOfWork.Count > 0)
                {
                    foreach (List<LatLngData> workArea in areasOfWork)
                    {
                        if (workArea.Count > 2)
                        {
                            int index = areasOfWork.IndexOf(workArea);
                            PropertyLatLngData properties = propertiesOfWork[index];
                            geoJson.AppendPolygon(workArea, properties);
                        }
                    }

                    areasOfWork.Clear();
                    propertiesOfWork.Clear();
                }

                // On the first displacement sample after a non-displacement one, points left in
                // maneuveringPoints by another branch are drawn as separate segments before this
                // run starts, so they are not joined to it.
                if (i > 0)
                {
                    // Displacing here means one of the three displacement reasons with Maneuvering
                    // not true.
                    bool previousIsDisplacing = IsDisplacementEvent(points[i - 1].TransmissionReason.Value) &&
                                                !(points[i - 1].Flag.Maneuvering ?? false);

                    if (!previousIsDisplacing && maneuveringPoints.Count > 0)
                    {
                        if (maneuveringPoints.Count >= 2)
                        {
                            List<LatLngData> processedDisplacementPoints = RemoveConsecutiveDuplicates(maneuveringPoints);

                            for (int s = 0; s < processedDisplacementPoints.Count - 1; s++)
                            {
                                List<LatLngData> segment = new List<LatLngData>
                                {
                                    processedDisplacementPoints[s], processedDisplacementPoints[s + 1]
                                };

                                PropertyLatLngData? segmentProperties = FindPropertiesForPoint(
                                    processedDisplacementPoints[s], points, currentPoint);

                                geoJson.AppendLineString(segment, segmentProperties);
                            }
                        }

                        maneuveringPoints.Clear();
                    }
                }

                maneuveringPoints.Add(current);

                // The run closes when the next sample is neither a non-manoeuvring displacement
                // sample nor a head-pack sample, or when this is the last sample; the collected
                // points are then drawn as segments and the buffer cleared.
                bool nextIsDisplacing = isNotLastPoint &&
                                        IsDisplacementEvent(points[i + 1].TransmissionReason.Value) &&
                                        !(points[i + 1].Flag.Maneuvering ?? false);
                bool nextIsHeadPack = isNotLastPoint &&
                                      points[i + 1].TransmissionReason == TransmissionReason.GALILEO_HEAD_PACK_EVENT;
                bool nextIsWorking = isNotLastPoint &&
                                     points[i + 1].TransmissionReason == TransmissionReason.MACHINE_WORKING_EVENT;

                if ((!nextIsDisplacing && !nextIsHeadPack) || nextIsWorking || isLastPoint)
                {
                    if (maneuveringPoints.Count >= 2)
                    {
                        List<LatLngData> processedDisplacementPoints = RemoveConsecutiveDuplicates(maneuveringPoints);

                        for (int s = 0; s < processedDisplacementPoints.Count - 1; s++)
                        {
                            List<LatLngData> segment = new List<LatLngData>
                            {
                                processedDisplacementPoints[s], processedDisplacementPoints[s + 1]
                            };

                            PropertyLatLngData? segmentProperties = FindPropertiesForPoint(
                                processedDisplacementPoints[s], points, currentPoint);

                            geoJson.AppendLineString(segment, segmentProperties);
                        }
                    }

                    maneuveringPoints.Clear();
                }
            }
            else if (currentPoint != null && currentPoint.TimeElapsed != 0 &&
                     currentPoint.TransmissionReason is TransmissionReason.MACHINE_IGNITION_ON_EVENT
                         or TransmissionReason.MACHINE_IGNITION_OFF_EVENT)
            {
                // Ignition on and off samples with a nonzero TimeElapsed become single points
                // carrying the sample's properties.
                geoJson.AppendPoint(new LatLngData
                {
                    Lat = currentPoint?.Lat ?? 0,
                    Lng = currentPoint?.Lng ?? 0
                }, currentPoint);
            }
            else if (currentPoint != null && currentPoint.TimeElapsed != 0 && isNotLastPoint)
            {
                // Clears the flag that a heading blend on an earlier step set, together with the
                // turn counter.
                if (needDobleCompare)
                {
                    counterL = 0;
                    needDobleCompare = false;
                }

                // The last sample has no step to draw and does not reach here, so next is set;
                // nextOfNext and nextOfNeel can be null near the end, and missing neighbours become
                // (0,0) locations below.
                PropertyLatLngData? back = i > 0 ? points[i - 1] : null, next = i < points.Count - 1 ? points[i + 1] : null, nextOfNext = i < points.Count - 2 ? points[i + 2] : null, nextOfNeel = i < points.Count - 3 ? points[i + 3] : null;

                //GALILEO EVENT + WORKING EVENT = event that is both happening at the same time
                if (nextOfNext != null && nextOfNeel != null && (nextOfNext.TransmissionReason == TransmissionReason.GALILEO_HEAD_PACK_EVENT && nextOfNeel != null && nextOfNeel.TransmissionReason == TransmissionReason.MACHINE_WORKING_EVENT))
                {
                    // With a head-pack sample two ahead and a working sample three ahead, i += 2
                    // plus the loop's own increment skips this sample and the next two; the walk
                    // resumes at i + 3.
                    i += 2;
                    continue;
                }

                //Check section to process
                bool[]? sessions = currentPoint.Sections;
                // pins stays true unless the heading blend below runs; while true, sumH and
                // sumPolygon are overwritten by the fresh bearings before drawing.
                bool pins = true;

                //Transform current point into LatLngData type
                LatLngData backToLocation = new() { Lat = back?.Lat ?? 0, Lng = back?.Lng ?? 0 };
                LatLngData nextToLocation = new() { Lat = next?.Lat ?? 0, Lng = next?.Lng ?? 0 };
                LatLngData nextNextToLocation = new() { Lat = nextOfNext?.Lat ?? 0, Lng = nextOfNext?.Lng ?? 0 };
                LatLngData nextNextNextToLocation = new() { Lat = nextOfNeel?.Lat ?? 0, Lng = nextOfNeel?.Lng ?? 0 };

                double distanceNextLocation = Geo.GetDistance(current, nextToLocation, EnumDistanceType.METERS);
                // True for every reason except MACHINE_BEING_DISLOCATED_EVENT; only then are the
                // neighbour corrections below applied, and the Galileo sprayer filter also
                // requires it.
                bool dislocationEvent = currentPoint.TransmissionReason != TransmissionReason.MACHINE_BEING_DISLOCATED_EVENT;

                double distanceCurrentToNextNextLocation =
                    Geo.GetDistance(current, nextNextToLocation, EnumDistanceType.METERS);
                // Holds when the rounded distance to the sample two ahead does not exceed the
                // rounded distance to the next sample.
                bool exc = Calculator.Round(distanceCurrentToNextNextLocation, 1) <=
                           Calculator.Round(distanceNextLocation, 1);

                double diffLocationCurrentAndNextDisplayedLatitude =
                    current.Lat - nextToLocation.Lat < 0
                        ? (current.Lat - nextToLocation.Lat) * -1
                        : current.Lat - nextToLocation.Lat;
                double diffLocationCurrentAndNextDisplayedLongitude = current.Lng - nextToLocation.Lng < 0
                    ? (current.Lng - nextToLocation.Lng) * -1
                    : current.Lng - nextToLocation.Lng;
                // Both coordinate differences must be nonzero, so a step that moves purely along a
                // meridian or a parallel never uses the midpoint correction.
                bool validDifferenceLocation = diffLocationCurrentAndNextDisplayedLatitude != 0 &&
                                               diffLocationCurrentAndNextDisplayedLongitude != 0;

                bool useCentralPoint = exc && validDifferenceLocation;

                // This is the distance from next to the sample two ahead, and the one after it
                // runs from the sample two ahead back to the previous sample.
                double distanceCurrentLocationToNextLocation =
                    Geo.GetDistance(nextToLocation, nextNextToLocation, EnumDistanceType.METERS);

                // eventOccurring holds when next lies over 150 m from current and over 150 m from
                // the sample two ahead while that sample is within 100 m of the previous one: next
                // sits far out while the track around it stays close, and it is then replaced by
                // the sample two ahead.
                double distanceNextLocationToNextNextLocation =
                    Geo.GetDistance(nextNextToLocation, backToLocation, EnumDistanceType.METERS);

                //IGNORE CHECKPOINT ON RUSH IN A AREA OF WORK
                bool eventOccurring = distanceNextLocation > 150 &&
                    distanceCurrentLocationToNextLocation > 150 && distanceNextLocationToNextNextLocation < 100;

                // A sample with Speed exactly 0 (a null speed does not match) whose next sample is
                // over 400 m away is moved onto next, collapsing the step to zero length.
                bool isStoppedInPlace = distanceNextLocation > 400 && currentPoint.Speed == 0;

                // A step over 300 m whose next two samples share exact coordinates is skipped
                // entirely.
                bool transitionPoint = distanceNextLocation > 300 && nextOfNext != null &&
                                       nextToLocation.Lat == nextOfNext.Lat && nextToLocation.Lng == nextOfNext.Lng;

                // Midpoint of next and the sample two ahead by plain averaging of latitude and
                // longitude; it replaces next for machines other than tractors and sprayers when
                // useCentralPoint holds.
                double xCurrent = (nextToLocation.Lat + nextNextToLocation.Lat) / 2,
                    yCurrent = (nextToLocation.Lng + nextNextToLocation.Lng) / 2;

                // Only the first matching correction applies, and it changes the local copies
                // current and nextToLocation, not the samples; distanceNextLocation is not
                // recomputed, so the filters below still see the uncorrected step.
                if (dislocationEvent)
                {
                    if (eventOccurring)
                    {
                        nextToLocation.Lat = nextNextToLocation.Lat;
                        nextToLocation.Lng = nextNextToLocation.Lng;
                    }

                    else if (useCentralPoint && deviceSubType != EnumFipeSubType.TRATOR &&
                             deviceSubType != EnumFipeSubType.PULVERIZADOR)
                    {
                        nextToLocation.Lat = xCurrent;
                        nextToLocation.Lng = yCurrent;
                    }
                    else if (isStoppedInPlace)
                    {
                        current.Lat = nextToLocation.Lat;
                        current.Lng = nextToLocation.Lng;
                    }
                    else if (transitionPoint)
                        continue;
                }

                // Non-Galileo machines drop steps shorter than spaceBetweenPoints and steps inside
                // an altitude idle run; Galileo machines only have the sprayer low-speed filter in
                // the else branch.
                if (manufacturer != EnumManufacturer.GALILEO)
                {
                    if (distanceNextLocation < spaceBetweenPoints)
                        continue;

                    if (next != null && nextOfNext != null &&
                        currentPoint.Alt.HasValue && next.Alt.HasValue && nextOfNext.Alt.HasValue)
                    {
                        // The altitude check runs only when this sample and the next two all carry
                        // an altitude; deltaAlt is seeded from current against the sample two
                        // ahead whenever it is 0.
                        if (deltaAlt == 0)
                            deltaAlt = Math.Abs((double)(currentPoint.Alt - nextOfNext.Alt));

                        // Example: altitudes 100, 100.5 and 102 over a 2 m step give deltaAlt 2,
                        // so accumAltIdle becomes 100, deltaAlt becomes |100 − 100.5| = 0.5 and
                        // the sample is skipped; on the next sample 0.5 is below 1.5, both values
                        // reset and drawing resumes. An altitude of exactly 0 reads as not yet
                        // recorded.
                        if (deltaAlt >= 1.5 && distanceNextLocation < 3)
                        {
                            if (accumAltIdle == 0)
                            {
                                accumAltIdle = (double)currentPoint.Alt;
                                deltaAlt = Math.Abs((double)(accumAltIdle - next.Alt));

                                continue;
                            }

                            deltaAlt = Math.Abs((double)(accumAltIdle - currentPoint.Alt));

                            continue;
                        }

                        // Leaving the idle run clears both values so the next sample is seeded
                        // afresh.
                        deltaAlt = 0;
                        accumAltIdle = 0;
                    }
                }
                else
                {
                    // A Galileo sprayer at 6 or less moving under 5 m is skipped only when the
                    // distances to the next two samples are exactly equal, as when those two share
                    // a position.
                    if (currentPoint.Speed.HasValue && deviceSubType == EnumFipeSubType.PULVERIZADOR && dislocationEvent &&
                        currentPoint.Speed <= 6 &&
                        distanceNextLocation < 5 && distanceNextLocation == distanceCurrentToNextNextLocation)
                        continue;
                }

                //CALCULATE INNER ANGLE
                double normalizeInner =
                    NormalizedAngleDirection(current, nextToLocation, false),
                    normalizeAngleFirst = nextNextToLocation != null
                        ? NormalizedAngleDirection(nextToLocation, nextNextToLocation, false)
                        : normalizeInner,
                    normalizeAngleSecond = nextNextNextToLocation != null
                        ? NormalizedAngleDirection(nextNextToLocation, nextNextNextToLocation, false)
                        : normalizeInner;

                // The bearings above are in [0, 360): normalizeInner from current to next,
                // normalizeAngleFirst from next to the sample two ahead, normalizeAngleSecond from
                // there to the sample three ahead. These two distances decide, through
                // derivadaUmDist and positionIsMooving, whether each look-ahead bearing counts:
                // its step must exceed spaceBetweenPoints and the bearing must be nonzero.
                double firstderivativeTwo = Geo.GetDistance(nextToLocation, nextNextToLocation, EnumDistanceType.METERS),
                    firstDerivativeTree = Geo.GetDistance(nextNextToLocation, nextNextNextToLocation, EnumDistanceType.METERS);

                bool derivadaUmDist = firstderivativeTwo > spaceBetweenPoints && normalizeAngleFirst != 0.0;
                bool positionIsMooving = firstDerivativeTree > spaceBetweenPoints && normalizeAngleSecond != 0.0;
                // NormalizedAngleDirection with true gives an unsigned 0–180 heading, so headings
                // mirrored east and west look alike: bearings of 30° and 330° both give 30 and a
                // delta of 0; the following modulo leaves values already in 0–180 unchanged.
                double deltaHeaded = Math.Abs(NormalizedAngleDirection(current, nextToLocation, true) -
                                              NormalizedAngleDirection(nextNextToLocation, nextNextNextToLocation, true));
                deltaHeaded = (deltaHeaded + 3600) % 360;

                bool headingCorrected = false;

                // The heading test runs from the second sample on and only while at least two
                // samples follow (i ≤ Count − 3); a change below angleEvent, or more than seven
                // turning steps in a row, resets counterL and marks the heading as corrected.
                if (i != 0)
                {
                    if (deltaHeaded < angleEvent || counterL > 7)
                    {
                        if (i <= points.Count - 3)
                        {
                            // Right after a turn starts angleEvent equals 30; the first passing
                            // test then only restores it to 55 and skips the blend.
                            if (Math.Abs(angleEvent - angleDegree) < 0.0001)
                                angleEvent = initialAngle;
                            else if (normalizeInner != 0 && deltaHeaded < angleCorrectionThreshold)
                            {
                                // The blend averages, in radians, the previous sumH and sumPolygon
                                // with the fresh bearings. Example: previous values 0,
                                // normalizeInner 90° and both look-ahead bearings 90° give sumH =
                                // (0 + 0 + π/2 + π/2 + π/2) / 5 ≈ 0.942 rad (54°) and sumPolygon =
                                // (0 + π/2 + π/2) / 3 ≈ 1.047 rad (60°). The divisor is 5 when
                                // both look-ahead bearings count and 4 otherwise; for sumPolygon
                                // it is 3 or 2.
                                sumH = (
                                    Math.Abs(Point.ToRadian(sumH))
                                    + Math.Abs(Point.ToRadian(sumPolygon))
                                    + Math.Abs(Point.ToRadian(normalizeInner))
                                    + (derivadaUmDist ? Math.Abs(Point.ToRadian(normalizeAngleFirst)) : 0)
                                    + (positionIsMooving ? Math.Abs(Point.ToRadian(normalizeAngleSecond)) : 0))
                                    / (derivadaUmDist && positionIsMooving ? 5 : 4);

                                sumPolygon = (
                                    Math.Abs(Point.ToRadian(sumPolygon))
                                    + (derivadaUmDist ? Math.Abs(Point.ToRadian(normalizeAngleFirst)) : 0)
                                    + (positionIsMooving ? Math.Abs(Point.ToRadian(normalizeAngleSecond)) : 0))
                                    / (derivadaUmDist && positionIsMooving ? 3 : 2);

                                // Computed from the radian averages before they return to degrees;
                                // Math.Atan gives a value between −π/2 and π/2, so the % 360
                                // leaves it unchanged.
                                innerAngle = (Math.Atan((Math.Sin(sumH) + Math.Sin(sumPolygon)) / Math.Cos(sumH) + Math.Cos(sumPolygon)) + 0) % 360;

                                // Back to degrees in [0, 360), the form the perpendicular bearings
                                // below expect.
                                sumH = (Point.ToDegree(sumH) + 3600) % 360;
                                sumPolygon = (Point.ToDegree(sumPolygon) + 3600) % 360;

                                if (!needDobleCompare)
                                    needDobleCompare = true;

                                // Clearing pins keeps the blended values instead of the fresh
                                // bearings, unless the check below finds sumPolygon more than 30
                                // away from the current bearing.
                                pins = false;
                            }

                            counterL = 0;
                            headingCorrected = true;

                            // When both edge points are still null, the first corrected step
                            // starts them at next.
                            if (ReferenceEquals(referencePointRight, referencePointLeft) && referencePointLeft == null)
                            {
                                referencePointRight = nextToLocation;
                                referencePointLeft = nextToLocation;
                            }
                        }
                    }
                }

                // Steps that did not pass the heading test update the turn counter: the first
                // sample or missing edge points seed both edges at next, an unusable look-ahead
                // bearing resets counterL, and otherwise counterL grows by one while at least
                // three samples follow.
                if (!headingCorrected)
                {
                    if (i == 0 || ReferenceEquals(referencePointRight, referencePointLeft) && referencePointLeft == null)
                    {
                        referencePointRight = nextToLocation;
                        referencePointLeft = nextToLocation;
                    }
                    else if (!derivadaUmDist)
                    {
                        counterL = 0;
                    }
                    else if (i < points.Count - 3)
                    {
                        counterL++;
                    }
                }

                // Discards the smoothed headings when no blend ran or when |sumPolygon| is over 30
                // away from the look-ahead bearing (normalizeInner when that bearing is unusable);
                // e.g. sumPolygon 60 against a fresh 100 differs by 40 and is reset.
                if (pins || Math.Abs(Math.Abs(sumPolygon) - Math.Abs(derivadaUmDist ? normalizeAngleFirst : normalizeInner)) >
                    angleCorrectionThreshold)
                {
                    sumH = normalizeInner;
                    sumPolygon = derivadaUmDist ? normalizeAngleFirst : normalizeInner;
                    innerAngle = 0;
                }

                //DRAW CURVE EVENT
                double normalizeCurveComponentA = sumH - 90 + innerAngle;
                // Perpendiculars to the travel headings, wrapped into [0, 360) by adding 3600
                // before the modulo: A and D are sumH ∓ 90 at current, B and C are sumPolygon ∓ 90
                // at next. With sumH = sumPolygon = 10 and innerAngle 0, A = B = 280 and C = D =
                // 100.
                normalizeCurveComponentA = (normalizeCurveComponentA + 3600) % 360;

                double normalizeCurveComponentB = sumPolygon - 90 + innerAngle;
                normalizeCurveComponentB = (normalizeCurveComponentB + 3600) % 360;

                double normalizeCurveComponentC = sumPolygon + 90 + innerAngle;
                normalizeCurveComponentC = (normalizeCurveComponentC + 3600) % 360;

                double normalizeCurveComponentD = sumH + 90 + innerAngle;
                normalizeCurveComponentD = (normalizeCurveComponentD + 3600) % 360;

                // Receives counterL for this step but lastTurningCounter and the edge and pivot
                // points as the previous step left them, since those are updated below.
                List<LatLngData>? polyLineToPolygon = PolylineToPolygon(
                    deviceModel,
                    sessions,
                    numOfSections.Value,
                    implementLength.Value,
                    i,
                    current,
                    nextToLocation,
                    centerPointLeft,
                    centerPointRight,
                    normalizeCurveComponentB,
                    normalizeCurveComponentC,
                    counterL,
                    lastTurningCounter,
                    referencePointLeft,
                    referencePointRight,
                    manufacturer
                );


                // First turning step: the side whose offset edge travels farther counts as the
                // outer side; e.g. axisYB 6 m against axisYD 2 m makes the B side outer, so the
                // C-side offset at next becomes the fixed centerPointRight pivot and
                // centerPointLeft is cleared.
                if (counterL == curveCounter)
                {
                    double axisYB = Math.Abs(Geo.GetDistance(
                        Geo.SetOffset(current, halfImplementLength, normalizeCurveComponentA),
                        Geo.SetOffset(nextToLocation, halfImplementLength, normalizeCurveComponentB)
                        , EnumDistanceType.METERS));

                    double axisYD = Math.Abs(Geo.GetDistance(
                         Geo.SetOffset(current, halfStandardImplementLength, normalizeCurveComponentD),
                         Geo.SetOffset(nextToLocation, halfStandardImplementLength, normalizeCurveComponentC)
                        , EnumDistanceType.METERS));

                    if (axisYB > axisYD)
                    {
                        centerPointRight = Geo.SetOffset(nextToLocation, halfStandardImplementLength, normalizeCurveComponentC);
                        referencePointRight = centerPointRight;
                        referencePointLeft = Geo.SetOffset(nextToLocation, halfImplementLength, normalizeCurveComponentB);
                        centerPointLeft = null;
                    }
                    else
                    {
                        centerPointLeft = Geo.SetOffset(nextToLocation, halfImplementLength, normalizeCurveComponentB);
                        referencePointLeft = centerPointLeft;
                        referencePointRight = Geo.SetOffset(nextToLocation, halfStandardImplementLength, normalizeCurveComponentC);
                        centerPointRight = null;
                    }

                    // Narrows the heading limit to 30 for the following steps until a passing test
                    // restores 55.
                    angleEvent = angleDegree;
                }
                else if (counterL > curveCounter)
                {

                    // Later turning steps keep the pivot fixed and move only the opposite edge
                    // along with next.
                    if (centerPointRight != null)
                    {
                        referencePointLeft = Geo.SetOffset(nextToLocation, halfImplementLength,
                            normalizeCurveComponentB);
                        referencePointRight = centerPointRight;
                    }
                    else
                    {
                        referencePointRight = Geo.SetOffset(nextToLocation, halfStandardImplementLength, normalizeCurveComponentC);
                        referencePointLeft = centerPointLeft;
                    }
                }
                else
                {
                    // Not turning: both edges are the B and C offsets of next, giving a straight
                    // strip.
                    referencePointRight = Geo.SetOffset(nextToLocation, halfStandardImplementLength, normalizeCurveComponentC);
                    referencePointLeft = Geo.SetOffset(nextToLocation, halfImplementLength, normalizeCurveComponentB);
                }

                // Lets the next call see that a turn has just ended when counterL drops back to 0.
                lastTurningCounter = counterL;

                // Drawing needs at least two points and a step under 300 m; PolylineToPolygon
                // returns an empty list when an edge is too long, and that list stops here.
                if (polyLineToPolygon is { Count: > 1 } && distanceNextLocation < 300)
                {
                    // Samples with a TimeElapsed of 600 or more draw nothing here, and a sample
                    // whose previous one had 420 or more is skipped.
                    if (currentPoint.TimeElapsed < 600)
                    {
                        if (back != null && back.TimeElapsed >= 420)
                            continue;

                        switch (currentPoint.TransmissionReason)
                        {
                            case TransmissionReason.MACHINE_WORKING_EVENT:
                            {
                                // A working sample whose Sections are all false, or empty since
                                // All is true on an empty array, is drawn as a plain line from
                                // current to next and marked Dislocating on the sample itself; a
                                // null Sections array does not take this path.
                                if (currentPoint.Sections != null && currentPoint.Sections.All(x => !x))
                                {
                                    //Scenario: The implement isn't coming down (no work being done).
                                    currentPoint.Flag.Dislocating = true;
                                    geoJson.AppendLineString(new()
                                    {
                                        current,
                                        nextToLocation
                                    }, currentPoint);
                                    continue;
                                }

                                // The first working sample after another reason drops any strip
                                // still buffered, so older polygons are never flushed with this
                                // run.
                                if (i > 0 && points[i - 1].TransmissionReason !=
                                    TransmissionReason.MACHINE_WORKING_EVENT)
                                {
                                    //It is the area of work start event;
                                    areasOfWork.Clear();
                                    propertiesOfWork.Clear();
                                }

                                // Only polygons with three or more vertices are buffered, so the
                                // two-point result PolylineToPolygon gives when no section is
                                // active never becomes an area.
                                if (polyLineToPolygon.Count > 2)
                                {
                                    areasOfWork.Add(polyLineToPolygon);
                                    propertiesOfWork.Add(currentPoint);
                                }

                                // The strip flushes as soon as the next reason is not working; a
                                // strip still open at the end is flushed after the loop.
                                if ((i == points.Count - 1 ||
                                     points[i + 1].TransmissionReason != TransmissionReason.MACHINE_WORKING_EVENT) &&
                                    areasOfWork.Count > 0)
                                {
                                    foreach (List<LatLngData> workArea in areasOfWork)
                                    {
                                        if (workArea.Count > 2)
                                        {
                                            int index = areasOfWork.IndexOf(workArea);
                                            PropertyLatLngData properties = propertiesOfWork[index];
                                            geoJson.AppendPolygon(workArea, properties);
                                        }
                                    }

                                    areasOfWork.Clear();
                                    propertiesOfWork.Clear();
                                }

                                break;
                            }
                            // A TimeElapsed of 300 or more becomes a point; a shorter one under 60
                            // with the next sample within 60 m becomes a line marked Dislocating;
                            // anything else draws nothing.
                            case TransmissionReason.MACHINE_IN_IDLE_EVENT or TransmissionReason.MACHINE_TURNED_OFF:
                            {
                                if (currentPoint.TimeElapsed >= 300)
                                    geoJson.AppendPoint(current, currentPoint);
                                else if (distanceNextLocation < 60)
                                {
                                    if (currentPoint.TimeElapsed < 60)
                                    {
                                        currentPoint.Flag.Dislocating = true;
                                        geoJson.AppendLineString(new()
                                        {
                                            current,
                                            nextToLocation
                                        }, currentPoint);
                                    }
                                }

                                break;
                            }
                            // Head-pack samples are gathered into maneuveringPoints while the next
                            // sample has a displacement reason; the run then ends with next's
                            // location, added only if it differs from the last gathered point, and
                            // is drawn as one line string when it holds at least two points.
                            case TransmissionReason.GALILEO_HEAD_PACK_EVENT:
                            {
                                currentPoint.Flag.Moving = true;

                                maneuveringPoints.Add(current);

                                if (i != points.Count - 1)
                                {
                                    if (points[i + 1].TransmissionReason != null)
                                    {
                                        if (IsDisplacementEvent(points[i + 1].TransmissionReason.Value))
                                            continue;
                                    }
                                }

                                if (next != null && nextToLocation != null && maneuveringPoints.Count > 0)
                                {
                                    LatLngData lastPointManeuvre = maneuveringPoints[maneuveringPoints.Count - 1];
                                    if (lastPointManeuvre.Lat != nextToLocation.Lat ||
                                        lastPointManeuvre.Lng != nextToLocation.Lng)
                                    maneuveringPoints.Add(nextToLocation);
                                }

                                if (maneuveringPoints.Count > 1)
                                    geoJson.AppendLineString(maneuveringPoints, currentPoint);

                                maneuveringPoints.Clear();
                                break;
                            }
                        }
                    }
                }
            }
        }

        // Flushes any strip still open after the last processed sample.
        if (areasOfWork.Count > 0)
        {
            foreach (List<LatLngData> workArea in areasOfWork)
            {
                if (workArea.Count > 2)
                {
                    int index = areasOfWork.IndexOf(workArea);
                    PropertyLatLngData properties = propertiesOfWork[index];
                    geoJson.AppendPolygon(workArea, properties);
                }
            }

            areasOfWork.Clear();
            propertiesOfWork.Clear();
        }

        // An empty sample list skips the loop and flush, giving an empty GeoJson.
        return geoJson;
    }

    /// <summary>
    /// Checks if the given transmission reason corresponds to any displacement-related event.
    /// </summary>
    /// <param name="reason">The transmission reason to evaluate against the displacement event criteria.</param>
    /// <returns>Returns true if the reason is related to a displacement event (e.g., being dislocated, dislocating, or turned off), otherwise false.</returns>
    private static bool IsDisplacementEvent(TransmissionReason reason)
    {
        // Turned-off counts as displacement here, so a turned-off sample that is not manoeuvring
        // is handled by the displacement branch of Generate.
        return reason == TransmissionReason.MACHINE_BEING_DISLOCATED_EVENT ||
               reason == TransmissionReason.MACHINE_DISLOCATING_EVENT ||
               reason == TransmissionReason.MACHINE_TURNED_OFF;
    }

    /// <summary>
    /// Removes consecutive duplicate points from a list of LatLngData.
    /// The first duplicate consecutive instance is not removed.
    /// </summary>
    /// <param name="points">List of LatLngData points that may contain consecutive duplicates.</param>
    /// <returns>A list of LatLngData points with no consecutive duplicates.</returns>
    private static List<LatLngData> RemoveConsecutiveDuplicates(List<LatLngData> points)
    {
        // Null or lists shorter than two come back as the same object; otherwise a new list is
        // built and the input is left as is.
        if (points == null || points.Count < 2)
        {
            return points;
        }

        List<LatLngData> result = new List<LatLngData> { points[0] };

        for (int i = 1; i < points.Count; i++)
        {
            var currentPoint = points[i];
            var lastAddedPoint = result[result.Count - 1];

            // Compares exact coordinates with the last kept point, so A, A, B, A gives A, B, A:
            // only adjacent repeats are removed.
            if (currentPoint.Lat != lastAddedPoint.Lat || currentPoint.Lng != lastAddedPoint.Lng)
            {
                result.Add(currentPoint);
            }
        }

        return result;
    }

    /// <summary>
    /// Finds the properties for a given LatLngData point from a list of all points.
    /// If no exact match is found, returns the fallback properties.
    /// </summary>
    /// <param name="point">LatLngData point to find properties for.</param>
    /// <param name="allPoints">List of all PropertyLatLngData points with additional properties.</param>
    /// <param name="fallback">Fallback PropertyLatLngData to return if no exact match is found.</param>
    /// <returns>The PropertyLatLngData that matches the given point or the fallback properties.</returns>
    private static PropertyLatLngData FindPropertiesForPoint(LatLngData point,
        List<PropertyLatLngData> allPoints, PropertyLatLngData fallback)
    {
        // Try to find an exact match in allPoints
        var match = allPoints.FirstOrDefault(p => Math.Abs(p.Lat - point.Lat) < 1e-06 && 
                                                  Math.Abs(p.Lng - point.Lng) < 1e-06);

        // Return the match if found; otherwise return the fallback
        return match ?? fallback;
    }

    /// <summary>
    /// Converts a polyline into a polygon by offsetting the current and next points
    /// based on the section details, turning angles, and other parameters.
    /// </summary>
    /// <param name="deviceModel">The name of the device model.</param>
    /// <param name="sections">Array indicating which sections are active/inactive.</param>
    /// <param name="numOfSections">Number of sections/nozzles of the implement.</param>
    /// <param name="implementLength">Length of the implement in meters.</param>
    /// <param name="polygonOrder">The order of the polygon in a GeoJSON feature collection.</param>
    /// <param name="currentPoint">The current point on the polyline.</param>
    /// <param name="nextPoint">The next point in the polyline.</param>
    /// <param name="centerPointLeft">The central point on the left.</param>
    /// <param name="centerPointRight">The central point on the right.</param>
    /// <param name="angleTwo">The first turning angle.</param>
    /// <param name="angleThree">The second turning angle.</param>
    /// <param name="turningCounter">The current turning counter.</param>
    /// <param name="lastTurningCounter">The last turning counter.</param>
    /// <param name="referencePointLeft">The left reference point.</param>
    /// <param name="referencePointRight">The right reference point.</param>
    /// <returns>A list of points defining the polygon.</returns>
    private static List<LatLngData> PolylineToPolygon(string deviceModel, bool[]? sections, uint numOfSections,
        double implementLength, int polygonOrder, LatLngData currentPoint, LatLngData nextPoint,
        LatLngData? centerPointLeft, LatLngData? centerPointRight, double angleTwo, double angleThree,
        uint turningCounter, uint lastTurningCounter, LatLngData? referencePointLeft, LatLngData? referencePointRight,
        EnumManufacturer manufacturer)
    {
        // Adjust measurements
        List<LatLngData> lineString = new List<LatLngData>();
        // Divides the metre length by 1000 as Generate does for its offsets; e.g. 2.5 becomes
        // 0.0025, and with four sections each spans 0.000625.
        implementLength /= 1000;

        var sectionSize = implementLength / numOfSections;

        var halfImplementLength = implementLength / 2;
        var halfStandardImplementLength = implementLength / 2;

        // Variables to be used in processing sections
        uint counterSessions = 0;
        // Sections, when not null, must hold at least numOfSections entries, since each index up
        // to numOfSections − 1 is read.
        double firstSection = 0, secondSection = 0, thirdSection = 0, curveFirstValue = 0, curveSecondValue = 0, curveThirdValue = 0;

        // Iterate through sections
        for (uint i = 0; i < numOfSections; i++)
        {
            // Process starting sections
            bool startOfSessions = sections != null && sections[i] &&
                                  (i == 0 || (i > 0 && sections != null && !sections[i - 1]));

            // Process ending sections
            bool endSessions = i > 0 && sections != null && sections[i - 1] && sections != null && !sections[i];

            // Process last nozzles
            bool lastNozzle = i == numOfSections - 1 && sections != null && sections[i];

            // Process possible curves
            double startSectionOrNozzle = i * sectionSize;

            // The loop finds runs of consecutive active sections: a run starts at an active
            // section that is first or follows an inactive one, ends at the next inactive one, and
            // an active last section closes it at the far edge. Starts go to firstSection,
            // secondSection, thirdSection and ends to curveFirstValue, curveSecondValue,
            // curveThirdValue. E.g. four sections of 0.000625 with [true, true, false, true] give
            // firstSection 0, curveFirstValue 0.00125, secondSection 0.001875, curveSecondValue
            // 0.0025 and counterSessions 2.
            if (startOfSessions)
            {
                counterSessions++;

                // A fourth or later run overwrites thirdSection, so at most three runs shape the
                // polygon.
                if (counterSessions == curveCounter)
                    firstSection = startSectionOrNozzle;
                else if (counterSessions == 2)
                    secondSection = startSectionOrNozzle;
                else
                    thirdSection = startSectionOrNozzle;
            }

            if (endSessions)
            {
                // An end is filed under the latest run whose successor has not started; 0 stands
                // for not set, which holds because only the first run can start at offset 0.
                if (secondSection == 0)
                    curveFirstValue = startSectionOrNozzle;
                else if (thirdSection == 0)
                    curveSecondValue = startSectionOrNozzle;
                else
                    curveThirdValue = startSectionOrNozzle;
            }

            // The last section, when active, closes the open run at the full implement width.
            if (!lastNozzle) continue;

            if (secondSection == 0)
                curveFirstValue = startSectionOrNozzle + sectionSize;
            else if (thirdSection == 0)
                curveSecondValue = startSectionOrNozzle + sectionSize;
            else
                curveThirdValue = startSectionOrNozzle + sectionSize;
        }

        #region CREATE CURVE EVENT

        // The pivot shape is used while turningCounter is above 1 or when it has just dropped to 0
        // from another value; a turningCounter of exactly 1 falls to the straight shapes, and no
        // active run at all gives the degenerate result at the end.
        if (counterSessions >= curveCounter)
        {
            //Curva Convencional
            if (turningCounter > curveCounter || lastTurningCounter != turningCounter && turningCounter == 0)
            {
                // Right pivot: each run's edges sit at implementLength minus the run offset from
                // centerPointRight, first along the bearing to referencePointLeft, then along the
                // bearing to the new B-side edge at next, so the strip fans around the pivot; the
                // offsets are mirrored because the pivot sits on the opposite side from the
                // centerPointLeft shape, where they are used directly.
                if (centerPointRight != null)
                {
                    lineString.Add(Geo.SetOffset(centerPointRight, implementLength - curveFirstValue,
                        NormalizedAngleDirection(centerPointRight,
                            referencePointLeft, false)));

                    lineString.Add(Geo.SetOffset(centerPointRight, implementLength - firstSection,
                        NormalizedAngleDirection(
                            centerPointRight,
                            referencePointLeft, false)));

                    #region GHOST NOZZLE & POLYGON CURVE FINALIZATION E.G.

                    //Last side curve event LEFT(a) side 
                    if (turningCounter == 0)
                    {
                        // On the step a turn ends, the leading edge is laid on the straight line
                        // from next's B-side offset toward its C-side offset instead of around the
                        // pivot.
                        lineString.Add(Geo.SetOffset(Geo.SetOffset(nextPoint, halfStandardImplementLength, angleTwo),
                            firstSection,
                            NormalizedAngleDirection(
                                Geo.SetOffset(nextPoint, halfStandardImplementLength, angleTwo),
                                Geo.SetOffset(nextPoint,
                                    halfImplementLength, angleThree),
                                false)));

                        lineString.Add(Geo.SetOffset(Geo.SetOffset(nextPoint, halfStandardImplementLength,
                                angleTwo),
                            curveFirstValue,
                            NormalizedAngleDirection(
                                Geo.SetOffset(nextPoint, halfStandardImplementLength,
                                    angleTwo),
                                Geo.SetOffset(nextPoint,
                                    halfImplementLength, angleThree),
                                false)));
                    }
                    //Other Events
                    else
                    {
                        lineString.Add(Geo.SetOffset(centerPointRight,
                            implementLength - firstSection,
                            NormalizedAngleDirection(
                                centerPointRight,
                                Geo.SetOffset(nextPoint, halfStandardImplementLength,
                                    angleTwo),
                                false)));

                        lineString.Add(Geo.SetOffset(centerPointRight,
                            implementLength - curveFirstValue,
                            NormalizedAngleDirection(
                                centerPointRight,
                                Geo.SetOffset(nextPoint, halfStandardImplementLength,
                                    angleTwo),
                                false)));
                    }

                    #endregion

                    // Returns to the trailing edge so this run's outline closes before the next
                    // run is added.
                    lineString.Add(Geo.SetOffset(centerPointRight, implementLength - curveFirstValue,
                        NormalizedAngleDirection(
                            centerPointRight,
                            referencePointLeft, false)));

                    #region SECOND SECTION CURVE EVENT

                    // Second and third runs repeat the same pattern with their own offsets.
                    if (counterSessions >= 2)
                    {
                        lineString.Add(Geo.SetOffset(centerPointRight,
                            implementLength - curveSecondValue,
                            NormalizedAngleDirection(
                                centerPointRight,
                                referencePointLeft, false)));

                        lineString.Add(Geo.SetOffset(centerPointRight,
                            implementLength - secondSection,
                            NormalizedAngleDirection(
                                centerPointRight,
                                referencePointLeft, false)));

                        #region GHOST NOZZLE & POLYGON CURVE FINALIZATION G.S.

                        //Last side curve event LEFT(b) side 
                        if (turningCounter == 0)
                        {
                            lineString.Add(Geo.SetOffset(
                                Geo.SetOffset(nextPoint, halfStandardImplementLength, angleTwo), secondSection,
                                NormalizedAngleDirection(
                                    Geo.SetOffset(nextPoint, halfStandardImplementLength, angleTwo),
                                    Geo.SetOffset(nextPoint,
                                        halfImplementLength, angleThree),
                                    false)));

                            lineString.Add(Geo.SetOffset(
                                Geo.SetOffset(nextPoint, halfStandardImplementLength, angleTwo), curveSecondValue,
                                NormalizedAngleDirection(
                                    Geo.SetOffset(nextPoint, halfStandardImplementLength, angleTwo),
                                    Geo.SetOffset(nextPoint,
                                        halfImplementLength, angleThree),
                                    false)));
                        }
                        //Other Events
                        else
                        {
                            lineString.Add(Geo.SetOffset(centerPointRight,
                                implementLength - secondSection,
                                NormalizedAngleDirection(
                                    centerPointRight,
                                    Geo.SetOffset(nextPoint, halfStandardImplementLength,
                                        angleTwo),
                                    false)));

                            lineString.Add(Geo.SetOffset(centerPointRight,
                                implementLength - curveSecondValue,
                                NormalizedAngleDirection(
                                    centerPointRight,
                                    Geo.SetOffset(nextPoint, halfStandardImplementLength,
                                        angleTwo),
                                    false)));
                        }

                        #endregion

                        lineString.Add(Geo.SetOffset(centerPointRight,
                            implementLength - curveSecondValue,
                            NormalizedAngleDirection(
                                centerPointRight,
                                referencePointLeft, false)));
                    }

                    #endregion

                    #region THIRD SECTION CURVE EVENT

                    //Third third section start END
                    if (counterSessions == 3)
                    {
                        lineString.Add(Geo.SetOffset(centerPointRight,
                            implementLength - curveThirdValue,
                            NormalizedAngleDirection(
                                centerPointRight,
                                referencePointLeft, false)));

                        lineString.Add(Geo.SetOffset(centerPointRight,
                            implementLength - thirdSection,
                            NormalizedAngleDirection(
                                centerPointRight,
                                referencePointLeft, false)));

                        #region GHOST NOZZLE & POLYGON CURVE FINALIZATION T.S.

                        //Last side curve event LEFT(c) side 
                        if (turningCounter == 0)
                        {
                            lineString.Add(Geo.SetOffset(
                                Geo.SetOffset(nextPoint, halfStandardImplementLength, angleTwo), thirdSection,
                                NormalizedAngleDirection(
                                    Geo.SetOffset(nextPoint, halfStandardImplementLength, angleTwo),
                                    Geo.SetOffset(nextPoint,
                                        halfImplementLength, angleThree),
                                    false)));

                            lineString.Add(Geo.SetOffset(
                                Geo.SetOffset(nextPoint, halfStandardImplementLength, angleTwo), curveThirdValue,
                                NormalizedAngleDirection(
                                    Geo.SetOffset(nextPoint, halfStandardImplementLength, angleTwo),
                                    Geo.SetOffset(nextPoint,
                                        halfImplementLength, angleThree),
                                    false)));
                        }
                        //Other Events
                        else
                        {
                            lineString.Add(Geo.SetOffset(centerPointRight,
                                implementLength - thirdSection,
                                NormalizedAngleDirection(
                                    centerPointRight,
                                    Geo.SetOffset(nextPoint, halfStandardImplementLength,
                                        angleTwo),
                                    false)));

                            lineString.Add(Geo.SetOffset(centerPointRight,
                                implementLength - curveThirdValue,
                                NormalizedAngleDirection(
                                    centerPointRight,
                                    Geo.SetOffset(nextPoint, halfStandardImplementLength,
                                        angleTwo),
                                    false)));
                        }

                        #endregion

                        lineString.Add(Geo.SetOffset(centerPointRight,
                            implementLength - curveThirdValue,
                            NormalizedAngleDirection(
                                centerPointRight,
                                referencePointLeft, false)));
                    }

                    #endregion
                }
                else
                {
                    // Left pivot mirrors the right one, using the offsets as they are from
                    // centerPointLeft toward referencePointRight and toward the C-side edge at
                    // next.
                    lineString.Add(Geo.SetOffset(centerPointLeft, firstSection,
                        NormalizedAngleDirection(
                            centerPointLeft,
                            referencePointRight,
                            false)));

                    lineString.Add(Geo.SetOffset(centerPointLeft, curveFirstValue,
                        NormalizedAngleDirection(
                            centerPointLeft,
                            referencePointRight, false)));

                    #region GHOST NOZZLE & POLYGON CURVE FINALIZATION A.E.

                    //Last side curve event RIGHT(a) side 
                    if (turningCounter == 0)
                    {
                        lineString.Add(Geo.SetOffset(
                            Geo.SetOffset(nextPoint, halfStandardImplementLength, angleTwo),
                            curveFirstValue,
                            NormalizedAngleDirection(
                                Geo.SetOffset(nextPoint, halfStandardImplementLength, angleTwo),
                                Geo.SetOffset(nextPoint,
                                    halfImplementLength, angleThree),
                                false)));

                        lineString.Add(Geo.SetOffset(
                            Geo.SetOffset(nextPoint, halfStandardImplementLength, angleTwo), firstSection,
                            NormalizedAngleDirection(
                                Geo.SetOffset(nextPoint, halfStandardImplementLength, angleTwo),
                                Geo.SetOffset(nextPoint,
                                    halfImplementLength, angleThree),
                                false)));
                    }
                    //Other Events
                    else
                    {
                        lineString.Add(Geo.SetOffset(centerPointLeft,
                            curveFirstValue,
                            NormalizedAngleDirection(
                                centerPointLeft,
                                Geo.SetOffset(nextPoint, halfImplementLength,
                                    angleThree),
                                false)));

                        lineString.Add(Geo.SetOffset(centerPointLeft,
                            firstSection,
                            NormalizedAngleDirection(
                                centerPointLeft,
                                Geo.SetOffset(nextPoint, halfImplementLength,
                                    angleThree),
                                false)));
                    }

                    #endregion

                    lineString.Add(Geo.SetOffset(centerPointLeft, firstSection,
                        NormalizedAngleDirection(
                            centerPointLeft,
                            referencePointRight, false)));

                    #region SECOND SECTION CURVE EVENT

                    //Second section start END
                    if (counterSessions >= 2)
                    {
                        lineString.Add(Geo.SetOffset(centerPointLeft, secondSection,
                            NormalizedAngleDirection(
                                centerPointLeft,
                                referencePointRight, false)));

                        lineString.Add(Geo.SetOffset(centerPointLeft, curveSecondValue,
                            NormalizedAngleDirection(
                                centerPointLeft,
                                referencePointRight, false)));

                        #region GHOST NOZZLE & POLYGON CURVE FINALIZATION A.D.

                        //Last side curve event RIGHT(b) side 
                        if (turningCounter == 0)
                        {
                            lineString.Add(Geo.SetOffset(
                                Geo.SetOffset(nextPoint, halfStandardImplementLength, angleTwo),
                                curveSecondValue,
                                NormalizedAngleDirection(
                                    Geo.SetOffset(nextPoint, halfStandardImplementLength, angleTwo),
                                    Geo.SetOffset(nextPoint,
                                        halfImplementLength, angleThree),
                                    false)));

                            lineString.Add(Geo.SetOffset(
                                Geo.SetOffset(nextPoint, halfStandardImplementLength, angleTwo),
                                secondSection,
                                NormalizedAngleDirection(
                                    Geo.SetOffset(nextPoint, halfStandardImplementLength, angleTwo),
                                    Geo.SetOffset(nextPoint,
                                        halfImplementLength, angleThree),
                                    false)));
                        }
                        //Other Events
                        else
                        {
                            lineString.Add(Geo.SetOffset(centerPointLeft,
                                curveSecondValue,
                                NormalizedAngleDirection(
                                    centerPointLeft,
                                    Geo.SetOffset(nextPoint, halfImplementLength,
                                        angleThree),
                                    false)));

                            lineString.Add(Geo.SetOffset(centerPointLeft,
                                secondSection,
                                NormalizedAngleDirection(
                                    centerPointLeft,
                                    Geo.SetOffset(nextPoint, halfImplementLength,
                                        angleThree),
                                    false)));
                        }

                        #endregion

                        lineString.Add(Geo.SetOffset(centerPointLeft, secondSection,
                            NormalizedAngleDirection(
                                centerPointLeft,
                                referencePointRight, false)));
                    }

                    #endregion

                    #region THIRD SECTION CURVE EVENT

                    //Third third section start END
                    if (counterSessions == 3)
                    {
                        lineString.Add(Geo.SetOffset(centerPointLeft, thirdSection,
                            NormalizedAngleDirection(
                                centerPointLeft,
                                referencePointRight, false)));

                        lineString.Add(Geo.SetOffset(centerPointLeft, curveThirdValue,
                            NormalizedAngleDirection(
                                centerPointLeft,
                                referencePointRight, false)));

                        #region GHOST NOZZLE & POLYGON CURVE FINALIZATION A.C.

                        //Last side curve event RIGHT(c) side 
                        if (turningCounter == 0)
                        {
                            lineString.Add(Geo.SetOffset(
                                Geo.SetOffset(nextPoint, halfStandardImplementLength, angleTwo),
                                curveThirdValue,
                                NormalizedAngleDirection(
                                    Geo.SetOffset(nextPoint, halfStandardImplementLength, angleTwo),
                                    Geo.SetOffset(nextPoint,
                                        halfImplementLength, angleThree),
                                    false)));

                            lineString.Add(Geo.SetOffset(
                                Geo.SetOffset(nextPoint, halfStandardImplementLength, angleTwo),
                                thirdSection,
                                NormalizedAngleDirection(
                                    Geo.SetOffset(nextPoint, halfStandardImplementLength, angleTwo),
                                    Geo.SetOffset(nextPoint,
                                        halfImplementLength, angleThree),
                                    false)));
                        }
                        //Other Events
                        else
                        {
                            lineString.Add(Geo.SetOffset(centerPointLeft,
                                curveThirdValue,
                                NormalizedAngleDirection(
                                    centerPointLeft,
                                    Geo.SetOffset(nextPoint, halfImplementLength,
                                        angleThree),
                                    false)));

                            lineString.Add(Geo.SetOffset(centerPointLeft,
                                thirdSection,
                                NormalizedAngleDirection(
                                    centerPointLeft,
                                    Geo.SetOffset(nextPoint, halfImplementLength,
                                        angleThree),
                                    false)));
                        }

                        #endregion

                        lineString.Add(Geo.SetOffset(centerPointLeft, thirdSection,
                            NormalizedAngleDirection(
                                centerPointLeft,
                                referencePointRight, false)));
                    }

                    #endregion
                }
            }
            //Curva em linha reta
            else if (polygonOrder > 0)
            {
                // Straight shape: for each run, a quadrilateral from the trailing edge (points on
                // the referencePointLeft to referencePointRight line at the run's start and end
                // offsets) to the leading edge (the same offsets on next's B-side to C-side line),
                // then back to its first point.
                lineString.Add(Geo.SetOffset(referencePointLeft, firstSection,
                    NormalizedAngleDirection(
                        referencePointLeft,
                        referencePointRight,
                        false)));

                #region GHOST NOZZLE & POLYGON CURVE FINALIZATION A.E.

                //Last side curve event RIGHT(a) side 

                lineString.Add(Geo.SetOffset(
                    Geo.SetOffset(nextPoint, halfStandardImplementLength, angleTwo), firstSection,
                    NormalizedAngleDirection(
                        Geo.SetOffset(nextPoint, halfStandardImplementLength, angleTwo),
                        Geo.SetOffset(nextPoint,
                            halfImplementLength, angleThree),
                        false)));

                lineString.Add(Geo.SetOffset(
                    Geo.SetOffset(nextPoint, halfStandardImplementLength, angleTwo), curveFirstValue,
                    NormalizedAngleDirection(
                        Geo.SetOffset(nextPoint, halfStandardImplementLength, angleTwo),
                        Geo.SetOffset(nextPoint,
                            halfImplementLength, angleThree),
                        false)));

                #endregion

                lineString.Add(Geo.SetOffset(referencePointLeft, curveFirstValue,
                    NormalizedAngleDirection(
                        referencePointLeft,
                        referencePointRight, false)));

                lineString.Add(Geo.SetOffset(referencePointLeft, firstSection,
                    NormalizedAngleDirection(
                        referencePointLeft,
                        referencePointRight, false)));

                #region SECOND SECTION CURVE EVENT

                if (counterSessions >= 2)
                {
                    lineString.Add(Geo.SetOffset(referencePointLeft, secondSection,
                        NormalizedAngleDirection(
                            referencePointLeft,
                            referencePointRight, false)));

                    #region GHOST NOZZLE & POLYGON CURVE FINALIZATION A.D.

                    //Last side curve event RIGHT(b) side 

                    lineString.Add(Geo.SetOffset(
                            Geo.SetOffset(nextPoint, halfStandardImplementLength, angleTwo), secondSection,
                            NormalizedAngleDirection(
                                Geo.SetOffset(nextPoint, halfStandardImplementLength, angleTwo),
                                Geo.SetOffset(nextPoint,
                                    halfImplementLength, angleThree),
                                false)));

                    lineString.Add(Geo.SetOffset(
                            Geo.SetOffset(nextPoint, halfStandardImplementLength, angleTwo), curveSecondValue,
                            NormalizedAngleDirection(
                                Geo.SetOffset(nextPoint, halfStandardImplementLength, angleTwo),
                                Geo.SetOffset(nextPoint,
                                    halfImplementLength, angleThree),
                                false)));

                    #endregion

                    lineString.Add(Geo.SetOffset(referencePointLeft, curveSecondValue,
                        NormalizedAngleDirection(
                            referencePointLeft,
                            referencePointRight, false)));

                    lineString.Add(Geo.SetOffset(referencePointLeft, secondSection,
                        NormalizedAngleDirection(
                            referencePointLeft,
                            referencePointRight, false)));
                }

                #endregion

                #region THIRD SECTION CURVE EVENT

                //Third third section start END
                if (counterSessions == 3)
                {
                    lineString.Add(Geo.SetOffset(referencePointLeft, thirdSection,
                        NormalizedAngleDirection(
                            referencePointLeft,
                            referencePointRight, false)));

                    #region GHOST NOZZLE & POLYGON CURVE FINALIZATION A.C.

                    //Last side curve event RIGHT(c) side 

                    lineString.Add(Geo.SetOffset(
                            Geo.SetOffset(nextPoint, halfStandardImplementLength, angleTwo), thirdSection,
                            NormalizedAngleDirection(
                                Geo.SetOffset(nextPoint, halfStandardImplementLength, angleTwo),
                                Geo.SetOffset(nextPoint,
                                    halfImplementLength, angleThree),
                                false)));

                    lineString.Add(Geo.SetOffset(
                            Geo.SetOffset(nextPoint, halfStandardImplementLength, angleTwo), curveThirdValue,
                            NormalizedAngleDirection(
                                Geo.SetOffset(nextPoint, halfStandardImplementLength, angleTwo),
                                Geo.SetOffset(nextPoint,
                                    halfImplementLength, angleThree),
                                false)));

                    #endregion

                    lineString.Add(Geo.SetOffset(referencePointLeft, curveThirdValue,
                        NormalizedAngleDirection(
                            referencePointLeft,
                            referencePointRight, false)));

                    lineString.Add(Geo.SetOffset(referencePointLeft, thirdSection,
                        NormalizedAngleDirection(
                            referencePointLeft,
                            referencePointRight, false)));
                }

                #endregion
            }
            else
            {
                // First sample: one outline from referencePointLeft through the first run's
                // offsets at next to referencePointRight and back, ignoring any later runs.
                lineString.Add(referencePointLeft);

                lineString.Add(Geo.SetOffset(Geo.SetOffset(nextPoint, halfStandardImplementLength, angleTwo),
                    firstSection,
                    NormalizedAngleDirection(
                        Geo.SetOffset(nextPoint, halfStandardImplementLength, angleTwo),
                        Geo.SetOffset(nextPoint,
                            halfImplementLength, angleThree),
                        false)));

                lineString.Add(Geo.SetOffset(Geo.SetOffset(nextPoint, halfStandardImplementLength, angleTwo),
                    curveFirstValue,
                    NormalizedAngleDirection(
                        Geo.SetOffset(nextPoint, halfStandardImplementLength, angleTwo),
                        Geo.SetOffset(nextPoint,
                            halfImplementLength, angleThree),
                        false)));

                lineString.Add(referencePointRight);

                lineString.Add(referencePointLeft);
            }
        }
        else
        {
            // Degenerate result with the same point twice; Generate never buffers it as an area
            // since it has fewer than three vertices.
            lineString.Add(currentPoint);
            lineString.Add(currentPoint);
        }

        #endregion

        // Closure is checked by reference: the degenerate list already starts and ends with one
        // object and stays at two points, while a last vertex equal in value but a different
        // object still gets a copy of the first appended.
        if (!ReferenceEquals(lineString[0], lineString[lineString.Count - 1]))
            lineString.Add(lineString[0]);

        // Rings with more than five vertices go through the vertex-order check.
        if (lineString.Count > 5)
            lineString = NormalizePolygonShape(lineString, currentPoint, nextPoint);

        if (lineString.Count > 2)
        {
            double maxEdgeLength = 0;
            for (int u = 0; u < lineString.Count - 1; u++)
            {
                double edgeLength = Geo.GetDistance(lineString[u], lineString[u + 1], EnumDistanceType.METERS);
                if (edgeLength > maxEdgeLength)
                    maxEdgeLength = edgeLength;
            }

            // Any edge over 100 m discards the whole polygon, returning an empty list that
            // Generate does not draw.
            if (maxEdgeLength > 100)
            {
                return new();
            }
        }

        return lineString;
    }

    /// <summary>
    /// Calculates the normalized angle direction between two LatLngData points.
    /// </summary>
    /// <param name="from">Starting LatLngData point for the direction calculation.</param>
    /// <param name="to">Ending LatLngData point for the direction calculation.</param>
    /// <param name="valueBased">Determines if the returned value is an absolute direction or a normalized value.</param>
    /// <returns>The normalized angle direction between the two points.</returns>
    private static double NormalizedAngleDirection(LatLngData from, LatLngData to, bool valueBased)
    {
        #region Checks Nulleability

        // A missing end is replaced by a copy of the other end, giving a zero-length pair and a
        // bearing of 0; two nulls become (0,0) to (0,0).
        if (to == null)
            to = new LatLngData { Lat = from?.Lat ?? 0, Lng = from?.Lng ?? 0 };

        if (from == null)
            from = new LatLngData { Lat = to.Lat, Lng = to.Lng };

        #endregion

        // Initial great-circle bearing: atan2 of sin Δλ · cos φ2 against cos φ1 · sin φ2 − sin φ1
        // · cos φ2 · cos Δλ, with 0 pointing north and angles growing clockwise.
        double dLng = Point.ToRadian(to.Lng) - Point.ToRadian(from.Lng);
        double y = Math.Sin(dLng) * Math.Cos(Point.ToRadian(to.Lat)),
            x = Math.Cos(Point.ToRadian(from.Lat)) * Math.Sin(Point.ToRadian(to.Lat)) -
                Math.Sin(Point.ToRadian(from.Lat)) * Math.Cos(Point.ToRadian(to.Lat)) * Math.Cos(dLng);

        // valueBased returns the unsigned angle in 0–180, so a due-west bearing (−90 from atan2)
        // gives 90; otherwise adding 3600 before the modulo wraps it into 0–360, giving 270 for
        // the same bearing.
        if (valueBased)
            return Math.Abs(Point.ToDegree(Math.Atan2(y, x))) % 360;
        return (Point.ToDegree(Math.Atan2(y, x)) + 3600) % 360;
    }

    /// <summary>
    /// Normalizes the shape of a polygon based on the provided current, next points
    /// to check for alignment issues leading of the end points,
    /// and to ensure proper orientation and shape.
    /// </summary>
    /// <param name="polygon">Polygon represented by a list of LatLngData points.</param>
    /// <param name="current">Current point used for normalization.</param>
    /// <param name="next">Next point used for normalization.</param>
    /// <returns>Normalized polygon represented as a list of LatLngData points.</returns>
    private static List<LatLngData> NormalizePolygonShape(List<LatLngData> polygon, LatLngData current,
        LatLngData next)
    {
        // Compares the ring's area with two collapsed copies, vertex 3 replaced by vertex 2 and
        // vertex 1 by vertex 0; indices up to 4 are read, which the caller's Count > 5 check
        // covers.
        double areaNormal = Geo.GetAreaSize(polygon),
            distanceCurrentToNext = Geo.GetDistance(current, next, EnumDistanceType.METERS);
        List<LatLngData>? normalizePolyFouth = polygon.ToList();
        normalizePolyFouth[3] = normalizePolyFouth[2];
        double areaFourth = Geo.GetAreaSize(normalizePolyFouth);

        List<LatLngData>? normalizePolyMinorSecond = polygon.ToList();
        normalizePolyMinorSecond[1] = normalizePolyMinorSecond[0];
        double areaMinorSecond = Geo.GetAreaSize(normalizePolyMinorSecond);

        // A collapsed copy with a larger area than the full ring sends it on to the reordering
        // below.
        if (areaNormal < areaFourth || areaNormal < areaMinorSecond)
        {
            // Reordering happens only for steps under 14 m or over 46 m, or a ring area below 5; a
            // step between 14 and 46 m with area 5 or more keeps the ring as built.
            if (distanceCurrentToNext < 14 || distanceCurrentToNext > 46 || areaNormal < 5)
            {
                int turn;
                LatLngData? turnPoint = new();
                double areaTurnPoint = 0;
                // Swaps vertex 1 with 2, then 2 with 3, each on a fresh copy, stopping once a swap
                // reaches areaMinorSecond or after index 2; the increment runs after the last
                // swap, so turn ends one past the swapped index, e.g. 2 when the first swap is
                // large enough.
                for (turn = 1; turn != 3 && areaTurnPoint < areaMinorSecond; turn++)
                {
                    normalizePolyMinorSecond = polygon.ToList();
                    turnPoint = normalizePolyMinorSecond[turn];

                    normalizePolyMinorSecond[turn] = normalizePolyMinorSecond[turn + 1];
                    normalizePolyMinorSecond[turn + 1] = turnPoint;

                    areaTurnPoint = Geo.GetAreaSize(normalizePolyMinorSecond);
                }

                // The last swapped copy becomes the candidate, and one more swap at index turn on
                // top of it is kept only if it gives a larger area. If areaMinorSecond is not
                // above zero the loop body never runs, turn stays 1 and the candidate is the copy
                // with vertex 1 replaced by vertex 0.
                polygon = normalizePolyMinorSecond.ToList();
                turnPoint = normalizePolyMinorSecond[turn];
                normalizePolyMinorSecond[turn] = normalizePolyMinorSecond[turn + 1];
                normalizePolyMinorSecond[turn + 1] = turnPoint;

                if (Geo.GetAreaSize(normalizePolyMinorSecond) > Geo.GetAreaSize(polygon))
                {
                    polygon = normalizePolyMinorSecond;
                }
            }
        }

        // Returns either the input list itself or a new list; the input's contents are never
        // modified.
        return polygon;
    }
}
