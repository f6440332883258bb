/*
 * Static state shared by the scenes' scripts, outlasting any one object. Starting a flight fills
 * the Init values and the selected heading, course and altitude, and Aircraft's Start places
 * itself from InitPosition and InitRotation. Program prints each field that an action changes.
 */
using System.Collections.Generic;
using UnityEngine;

public static class Globals
{
    public static bool sessionFirstStartScreen = true;

    public static bool showAds;

    public static int selHeading;

    public static bool bottomDrawer_ignoreTouch;

    public static float selSpeed;

    public static string gameMode;

    public static Vector3 InitPosition;

    public static Vector3 InitVelocity;

    public static Vector3 InitRotation;

    public static int selAltitude;

    public static int selCourse;

    public static bool autoPilotEnabled;

    public static float THRElevationFt;

    public static List<GameObject> ActNAVs = new List<GameObject>();

    public static GameObject ActNAV1;

    public static GameObject ActNAV2;

    public static GameObject ActADF;

    public static float wind_rad;

    public static float windVel_mps;
}
