/*
 * Generates random holding-pattern exercises and works out how to fly them. NewHolding picks a
 * navaid type, inbound course, aircraft radial, turn direction and wind; MakeHoldingCalculations
 * then classifies the entry from the radial-to-course difference and derives wind corrections,
 * headings and outbound timing, which SetCalculations writes to the text meshes. The setup lives
 * in static fields. GetCourses and GetRadial refill them from rotated objects, and
 * triggerCalculations asks Update to recalculate on the next frame. In the HoldingSelection scene,
 * Update eases the instrument graphics toward the current values, and ButtonFly copies the setup
 * into Globals for flight.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Holding : MonoBehaviour 
{
    public static int aircraftDistance_NM = 3;

    public static int aircraftAlt_Ft = 4000;

    /// <summary>
    /// Places the aircraft aircraftDistance_NM out along aircraftRadial, using sin for x and cos
    /// for z, so radial 0 lies on +z and radial 90 on +x. The height is aircraftAlt_Ft, and both
    /// values are converted to meters.
    /// </summary>
    public static Vector3 aircraftPos
    {
        get
        {
            return new Vector3
                   (
                       Mathf.Sin(Mathf.Deg2Rad * aircraftRadial)*Convert.NMToM(aircraftDistance_NM),
                       Convert.FTToM(aircraftAlt_Ft),
                       Mathf.Cos(Mathf.Deg2Rad * aircraftRadial)*Convert.NMToM(aircraftDistance_NM)
                   );
        }
    }

    /// <summary>
    /// When true, Update reruns MakeHoldingCalculations once while the HoldingSelection scene is
    /// active, then clears the flag.
    /// </summary>
    public static bool triggerCalculations;

    public GameObject AircraftRot;

    public GameObject HoldingRotRight;

    public GameObject HoldingRotLeft;

    public enum direction
    {
        right,
        left
    };

    public static direction turnDir;

    public static int windDegrees;

    public static int windKnots;

    public static int inboundCRS;

    public static int outboundCRS;

    public static string navType;

    public static int aircraftRadial;

    public static string entryType;//P, TD, D, SD

    public static int entryCRS;

    public static int entryWCA;

    public static int entryHDG;

    public static int inboundWCA;

    public static int inboundHDG;

    public static int outboundWCA;

    public static int outboundHDG;

    public static int entryTiming;

    public static int outboundTiming;

    public GameObject WindArrow;

    public GameObject WindText;

    public GameObject EntryText;

    public GameObject EntryWCAText;

    public GameObject EntryTiming;

    public GameObject InboundWCAText;

    public GameObject OutboundWCAText;

    public GameObject OutboundTimingText;

    public GameObject VORDMESymbol;

    public GameObject VORSymbol;

    public GameObject NDBSymbol;

    public GameObject CompassRot;

    public GameObject DeviationBar;

    public GameObject ToFromIndicator;

    public GameObject HDGBug;

    public GameObject NAV1Rot;

    public GameObject NAV2Rot;

    public GameObject ADFRot;

    public GameObject WindArrow2;

    public GameObject DirectionText;

    /// <summary>
    /// Set by NewCourseAndRadial. Update keeps easing the graphics until every checked gap is under
    /// 0.1 degrees, then clears it.
    /// </summary>
    private bool rotateFigures = false;

    void Start()
    {
        // The object is kept across scene loads only on the session's first start screen.
        if (Globals.sessionFirstStartScreen == true)
        {
            DontDestroyOnLoad(this.transform.gameObject);
        }

        // Performance Computation
        Globals.selSpeed = 180;


        // selSpeed is set before this call because CalcWCA divides by selSpeed / 60, which is 3
        // nautical miles per minute at 180 kt.
        NewHolding();    
    }

    // Update is called once per frame
    void Update() 
    {
        if (SceneManager.GetActiveScene ().name == "HoldingSelection")
        {
            if (triggerCalculations == true)
            {
                MakeHoldingCalculations();

                triggerCalculations = false;
            }

            if (rotateFigures == true)
            {
                if (SceneManager.GetActiveScene ().name == "HoldingSelection")
                {
                    // With a Lerp factor of deltaTime * 8, each frame closes about 13% of the
                    // remaining gap at 60 fps, so the motion eases out.
                    float rotSpeed = 8.0f;

                    // Compass angles are negated for z rotation. GetCourses inverts this mapping,
                    // since -z - 90 recovers the course. Adding 720 keeps the sum positive even
                    // for inboundCRS 360; for example, inbound 90 gives (-90 - 90 + 720) % 360 =
                    // 180.
                    float inbound = (-inboundCRS - 90 + 720) % 360;
                    // Matches GetRadial, which reads the radial back as -z.
                    float aircraft = (-aircraftRadial + 360) % 360;
                    // Adding 540 (180 + 360) turns the arrow half a turn beyond the negated wind
                    // direction.
                    float windDir = (-windDegrees + 540) % 360;

                    HoldingRotLeft.transform.localEulerAngles = Vector3.Lerp(HoldingRotLeft.transform.localEulerAngles, new Vector3(0, 0, inbound), Time.deltaTime * rotSpeed);
                    // The gap is measured the short way round the circle, so 359.95 against 0
                    // counts as 0.05 and not 359.95.
                    float holdingRotLeftDist = Mathf.Abs(Helper.DiffCompass(HoldingRotLeft.transform.localEulerAngles.z, inbound));

                    HoldingRotRight.transform.localEulerAngles = Vector3.Lerp(HoldingRotRight.transform.localEulerAngles, new Vector3(0, 0, inbound), Time.deltaTime * rotSpeed);
                    float holdingRotRightDist = Mathf.Abs(Helper.DiffCompass(HoldingRotRight.transform.localEulerAngles.z, inbound));

                    AircraftRot.transform.localEulerAngles = Vector3.Lerp(AircraftRot.transform.localEulerAngles, new Vector3(0, 0, aircraft), Time.deltaTime * rotSpeed);
                    float aircraftDist = Mathf.Abs(Helper.DiffCompass(AircraftRot.transform.localEulerAngles.z, aircraft));

                    WindArrow.transform.localEulerAngles = Vector3.Lerp(WindArrow.transform.localEulerAngles, new Vector3(0, 0, windDir), Time.deltaTime * rotSpeed);
                    float windArrowDist = Mathf.Abs(Helper.DiffCompass(WindArrow.transform.localEulerAngles.z, windDir));


                    // This works out to the reciprocal of the radial. Radial 30 gives aircraft
                    // 330, and then (-330 + 540) % 360 = 210.
                    float compassAngle = (-aircraft + 180 + 360) % 360;
                    CompassRot.transform.localEulerAngles = Vector3.Lerp(CompassRot.transform.localEulerAngles, new Vector3(0, 0, compassAngle), Time.deltaTime * rotSpeed);
                    float compassAngleDist = Mathf.Abs(Helper.DiffCompass(CompassRot.transform.localEulerAngles.z, compassAngle));

                    // Deviation moves 0.623 units per degree and is clamped at 6.23, so full scale
                    // is reached at 10 degrees; a diff of 4 gives 2.492. NDB holdings force the
                    // diff to 0, which keeps the bar centered.
                    float diff = Helper.DiffCompass(compassAngle, inboundCRS);

                    if (navType == "NDB")
                    {
                        diff = 0;
                    }
                    DeviationBar.transform.localPosition = new Vector3(Mathf.Clamp(0.623f * diff, -6.23f, 6.23f), 0, 0);

                    // Beyond 90 degrees of difference, the to/from flag flips half a turn.
                    if (Mathf.Abs(diff) > 90)
                    {
                        ToFromIndicator.transform.localEulerAngles = new Vector3(0, 0, 180);
                    }
                    else
                    {
                        ToFromIndicator.transform.localEulerAngles = new Vector3(0, 0, 0);
                    }

                    // Radial 30 gives aircraft 330, so hdg is 150. HDGBug, NAV1Rot and ADFRot all
                    // ease toward this angle.
                    float hdg = (aircraft + 180) % 360;
                    HDGBug.transform.localEulerAngles = Vector3.Lerp(HDGBug.transform.localEulerAngles, new Vector3(0, 0, hdg), Time.deltaTime * rotSpeed);
                    float hdgBugDist = Mathf.Abs(Helper.DiffCompass(HDGBug.transform.localEulerAngles.z, hdg));

                    NAV1Rot.transform.localEulerAngles = Vector3.Lerp(NAV1Rot.transform.localEulerAngles, new Vector3(0, 0, hdg), Time.deltaTime * rotSpeed);
                    float nav1Dist = Mathf.Abs(Helper.DiffCompass(NAV1Rot.transform.localEulerAngles.z, hdg));


                    // For example, inboundCRS 90 gives inbound 180, so nav2Angle is 270.
                    float nav2Angle = (inbound + 90) % 360;
                    NAV2Rot.transform.localEulerAngles = Vector3.Lerp(NAV2Rot.transform.localEulerAngles, new Vector3(0, 0, nav2Angle), Time.deltaTime * rotSpeed);
                    float nav2Dist = Mathf.Abs(Helper.DiffCompass(NAV2Rot.transform.localEulerAngles.z, nav2Angle));

                    ADFRot.transform.localEulerAngles = Vector3.Lerp(ADFRot.transform.localEulerAngles, new Vector3(0, 0, hdg), Time.deltaTime * rotSpeed);
                    float adfDist = Mathf.Abs(Helper.DiffCompass(ADFRot.transform.localEulerAngles.z, hdg));


                    // WindArrow2 is left out of the stop check below, so it eases only while the
                    // other graphics are still moving.
                    float windArrowAngle = (windDir - hdg + 360) % 360;

                    WindArrow2.transform.localEulerAngles = Vector3.Lerp(WindArrow2.transform.localEulerAngles, new Vector3(0, 0, windArrowAngle), Time.deltaTime * rotSpeed);


                    float threshold = 0.1f;

                    // Animation stops only when all nine measured gaps are under the threshold at
                    // the same time.
                    if (holdingRotLeftDist < threshold && holdingRotRightDist < threshold && aircraftDist < threshold && windArrowDist < threshold && compassAngleDist < threshold && hdgBugDist < threshold && nav1Dist < threshold && nav2Dist < threshold && adfDist < threshold)
                    {
                        rotateFigures = false;
                    }
                }
            }
        }
    }


    /// <summary>
    /// Prepares a holding flight. The aircraft starts at aircraftPos, turned to the reciprocal of
    /// its radial (radial 30 gives 210, back toward the origin of aircraftPos). The autopilot holds
    /// the holding altitude and heading, and the course is set to inboundCRS.
    /// </summary>
    public void ButtonFly()
    {
        Pause.positionIsFixed = false;

        Globals.gameMode = "holding";

        Globals.InitPosition = aircraftPos;

        Globals.InitVelocity = new Vector3(0, 0, 80);
        Globals.InitRotation = new Vector3(0, ((aircraftRadial + 180) % 360), 0);

        Globals.selAltitude = aircraftAlt_Ft;
        Globals.selHeading = (aircraftRadial + 180) % 360;

        Globals.selCourse = inboundCRS;

        Globals.autoPilotEnabled = true;

        Globals.THRElevationFt = 0;

        // pull semi-manual nav system
        Globals.ActNAVs.Clear();
        // Clearing the list and all three active slots leaves no navaid from earlier use selected.
        Globals.ActNAV1 = null;
        Globals.ActNAV2 = null;
        Globals.ActADF = null;
    }

    public void NewHolding()
    {
        // 0 - VORDME
        // 1 - VOR
        // 2 - NDB
        int nav = Random.Range(0, 3);

        if (nav == 0)
        {
            navType = "VORDME";
        }
        else if (nav == 1)
        {
            navType = "VOR";
        }
        else if (nav == 2)
        {
            navType = "NDB";
        }

        // Must follow the navType choice, since it switches the symbols and indicators by that
        // string.
        ActivateNavAid();

        NewCourseAndRadial();

        // Yields 0 or 1, which is cast in declaration order: right, then left.
        turnDir = (direction)Random.Range(0, 2);

        // Capitalizes the enum name, so "right" is shown as "Right".
        DirectionText.GetComponent<TextMesh>().text = turnDir.ToString().Substring(0, 1).ToUpper() + turnDir.ToString().Substring(1);

        if (turnDir == direction.right)
        {
            HoldingRotRight.SetActive(true);
            HoldingRotLeft.SetActive(false);

            // alnalog new holding bis es passt

            float diff = Helper.DiffCompass(inboundCRS, aircraftRadial);

            // Rerolls course and radial while the difference lies within 5 degrees of a sector
            // boundary used by MakeHoldingCalculations (0, 70 or ±110). A diff of 72, for example,
            // is rejected, and each reroll sets rotateFigures again.
            while (diff > -5 && diff < 5 ||
                   diff > -115 && diff < -105 ||
                   diff > 105 && diff < 115 ||
                   diff > 65 && diff < 75)
            {
                NewCourseAndRadial();
                diff = Helper.DiffCompass(inboundCRS, aircraftRadial);
            }
        }
        else if (turnDir == direction.left)
        {
            HoldingRotLeft.SetActive(true);
            HoldingRotRight.SetActive(false);

            // alnalog new holding bis es passt

            float diff = Helper.DiffCompass(aircraftRadial,inboundCRS);

            // Left turns take the difference the other way round, which mirrors the right-hand
            // sectors.
            while (diff > -5 && diff < 5 ||
                    diff > -115 && diff < -105 ||
                    diff > 105 && diff < 115 ||
                    diff > 65 && diff < 75)
            {
                NewCourseAndRadial();
                diff = Helper.DiffCompass(aircraftRadial, inboundCRS);
            }
        }

        // Wind comes from 1 to 359 degrees at 3 to 24 knots.
        windDegrees = Random.Range(1, 360);
        windKnots = Random.Range(3, 25);
        SetWind(windDegrees, windKnots);

        MakeHoldingCalculations();
    }

    public void SetWind(int degrees, int knots)
    {
        windDegrees = degrees;
        windKnots = knots;

        // The custom format pads the direction and adds a literal slash, so 45 and 12 give
        // "045/12".
        WindText.GetComponent<TextMesh>().text = windDegrees.ToString("000/") + windKnots.ToString();

        // Stores the reciprocal of the wind direction in radians without wrapping it, so 270 gives
        // the radian value of 450 degrees.
        Globals.wind_rad = (windDegrees + 180) * (Mathf.Deg2Rad);

        Globals.windVel_mps = Convert.KtToMps(windKnots);
    }

    public void MakeHoldingCalculations()
    {
        if (turnDir == direction.right)
        {
            // For right turns the difference is inbound minus radial. Inbound 90 and radial 40
            // give 50, an offset entry, with entryCRS = 270 - 30 = 240.
            float aircraftInboundDiffToComp = Helper.DiffCompass(inboundCRS, aircraftRadial);

            if (aircraftInboundDiffToComp >= 0 && aircraftInboundDiffToComp < 70)
            {
                entryType = "TD";
                entryCRS = (outboundCRS - 30 + 360) % 360;
            }
            else if (aircraftInboundDiffToComp >= 70 && aircraftInboundDiffToComp < 110)
            {
                entryType = "SD";
                entryCRS = (outboundCRS - 90 + 360) % 360;


                // When special direct entries are turned off, that sector is folded into a direct
                // entry on the inbound course.
                if (Settings.holding_includeSDE == false)
                {
                    entryType = "D";
                    entryCRS = inboundCRS;
                }
            }
            else if (aircraftInboundDiffToComp >= 110 && aircraftInboundDiffToComp <= 180 ||
                     aircraftInboundDiffToComp <= -110 && aircraftInboundDiffToComp >= -180)
            {
                entryType = "D";
                entryCRS = inboundCRS;
            }
            else if (aircraftInboundDiffToComp < 0 && aircraftInboundDiffToComp > -110)
            {
                entryType = "P";
                entryCRS = outboundCRS;
            }
        }
        else if (turnDir == direction.left)
        {
            Debug.Log("inboundCRS: " + inboundCRS);

            // The operands are swapped for left turns, and the offset and special direct courses
            // turn the other way (+30 and +90).
            float aircraftInboundDiffToComp = Helper.DiffCompass(aircraftRadial, inboundCRS);

            Debug.Log("compDiff: " + aircraftInboundDiffToComp);

            if (aircraftInboundDiffToComp >= 0 && aircraftInboundDiffToComp < 70)
            {
                entryType = "TD";
                entryCRS = (outboundCRS + 30 + 360) % 360;
            }
            else if (aircraftInboundDiffToComp >= 70 && aircraftInboundDiffToComp < 110)
            {
                entryType = "SD";
                entryCRS = (outboundCRS + 90 + 360) % 360;

                if (Settings.holding_includeSDE == false)
                {
                    entryType = "D";
                    entryCRS = inboundCRS;
                }
            }
            else if (aircraftInboundDiffToComp >= 110 && aircraftInboundDiffToComp <= 180 || 
                     aircraftInboundDiffToComp <= -110 && aircraftInboundDiffToComp >= -180)
            {
                entryType = "D";
                entryCRS = inboundCRS;
            }
            else if (aircraftInboundDiffToComp < 0 && aircraftInboundDiffToComp > -110)
            {
                entryType = "P";
                entryCRS = outboundCRS;
            }
        }

        // The entry correction is doubled, the outbound correction tripled and the inbound one
        // used as is. Adding 360 before % keeps headings positive: course 2 with WCA -5 gives 357.
        entryWCA = CalcWCA(entryCRS) * 2;
        entryHDG = (entryCRS + entryWCA + 360) % 360;

        inboundWCA = CalcWCA(inboundCRS);
        inboundHDG = (inboundCRS + inboundWCA + 360) % 360;


        outboundWCA = CalcWCA(outboundCRS) * 3;
        outboundHDG = (outboundCRS + outboundWCA + 360) % 360;

        // Outbound time is based on the angle between the wind and the outbound course. Within 30
        // degrees it adds 1.5 s per knot, truncated (15 kt gives 22); up to 60 degrees 1 s per
        // knot; up to 120 degrees nothing; beyond that it subtracts 1 s per knot.
        float diff = Mathf.Abs(Helper.DiffCompass(windDegrees, outboundCRS));

        if (diff <= 30)
        {
            outboundTiming = (int)(windKnots * 1.5f);
        }
        else if (diff > 30 && diff <= 60)
        {
            outboundTiming = windKnots;
        }
        else if (diff > 60 && diff <= 120)
        {
            outboundTiming = 0;
        }
        else if (diff > 120)
        {
            outboundTiming = -windKnots;
        }

        SetCalculations();
    }

    public void SetCalculations()
    {
        EntryText.GetComponent<TextMesh>().text = GetEntryText();

        // Direct entries show no entry correction.
        if(entryType == "D")
        {
            EntryWCAText.GetComponent<TextMesh>().text = "-";
        }
        else
        {
            EntryWCAText.GetComponent<TextMesh>().text = entryWCA + "° / " + entryHDG.ToString("000°");
        }

        InboundWCAText.GetComponent<TextMesh>().text = inboundWCA + "° / " + inboundHDG.ToString("000°");

        OutboundWCAText.GetComponent<TextMesh>().text = outboundWCA + "° / " + outboundHDG.ToString("000°");

        // The sign picks "+" or "-", and the magnitude is printed, so -12 is shown as "60 - 12
        // sec".
        if(outboundTiming >= 0)
        {
            OutboundTimingText.GetComponent<TextMesh>().text = "60 + " + Mathf.Abs(outboundTiming).ToString() + " sec";
        }
        else
        {
            OutboundTimingText.GetComponent<TextMesh>().text = "60 - " + Mathf.Abs(outboundTiming).ToString() + " sec";
        }
    }

    /// <summary>
    /// Reads the courses back from a holding figure's z rotation, the inverse of Update's mapping.
    /// z = 180 gives -270, then 90, so inbound is 90 and outbound 270. A result of 0 is reported as
    /// 360, keeping both courses in 1..360.
    /// </summary>
    public static void GetCourses(GameObject HoldingRot)
    {
        float comp = (-HoldingRot.transform.localEulerAngles.z - 90) % 360;

        inboundCRS = (int)Mathf.Abs(comp + 360) % 360;

        outboundCRS = (inboundCRS + 180) % 360;

        if (inboundCRS == 0)
        {
            inboundCRS = 360;
        }

        if (outboundCRS == 0)
        {
            outboundCRS = 360;
        }
    }

    /// <summary>
    /// Inverse of Update's aircraft mapping: z = 330 gives radial 30. Here z = 0 yields radial 0,
    /// while NewCourseAndRadial draws from 1 to 360.
    /// </summary>
    public static void GetRadial(GameObject AircraftRot)
    {
        float radial = AircraftRot.transform.localRotation.eulerAngles.z;
        
        aircraftRadial = (int)(-radial + 360) % 360;
    }

    string GetEntryText()
    {
        if (entryType == "P")
        {
            return "Parallel Entry";
        }
        else if (entryType == "D")
        {
            return "Direct Entry";
        }
        else if (entryType == "SD")
        {
            return "Special Direct Entry";
        }
        else if (entryType == "TD")
        {
            return "Offset Entry";
        }
        else
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Uses the crosswind component sin(angle) * windKnots divided by speed in nautical miles per
    /// minute, which gives degrees, rounded. For wind 090/15, course 360 and 180 kt: sin 90° * 15 /
    /// 3 = 5.
    /// </summary>
    int CalcWCA(int course)
    {
        float x = Mathf.Sin(Helper.DiffCompass(windDegrees, course) * Mathf.Deg2Rad) * windKnots;

        return Mathf.RoundToInt(x / (Globals.selSpeed / 60));
    }

    void ActivateNavAid()
    {
        // VOR types show NAV1Rot and the to/from flag; NDB shows ADFRot instead.
        if(navType == "VORDME")
        {
            VORDMESymbol.SetActive(true);
            VORSymbol.SetActive(false);
            NDBSymbol.SetActive(false);
            NAV1Rot.SetActive(true);
            ADFRot.SetActive(false);
            ToFromIndicator.SetActive(true);
        }
        else if(navType == "VOR")
        {
            VORDMESymbol.SetActive(false);
            VORSymbol.SetActive(true);
            NDBSymbol.SetActive(false);
            NAV1Rot.SetActive(true);
            ADFRot.SetActive(false);
            ToFromIndicator.SetActive(true);
        }
        else if(navType == "NDB")
        {
            VORDMESymbol.SetActive(false);
            VORSymbol.SetActive(false);
            NDBSymbol.SetActive(true);
            NAV1Rot.SetActive(false);
            ADFRot.SetActive(true);
            ToFromIndicator.SetActive(false);
        }
    }

    void NewCourseAndRadial()
    {
        // Inbound falls in 1..360. Outbound can be 0 here (inbound 180), whereas GetCourses
        // reports it as 360.
        inboundCRS = Random.Range(1, 361);
        outboundCRS = (inboundCRS + 180)%360;

        aircraftRadial = Random.Range(1, 361);

        Debug.Log("radial: " + aircraftRadial);

        // Makes Update animate the figures toward the new values.
        rotateFigures = true;
    }
}
