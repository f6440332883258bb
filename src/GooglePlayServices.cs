/*
 * Activates the Google Play Games platform as Unity's Social implementation at startup, then
 * starts sign-in for the local user. The achievements screen and both progress reports first check
 * Social.localUser.authenticated and do nothing while the user is not signed in.
 */
using UnityEngine;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;

public class GooglePlayServices : MonoBehaviour 
{
    // Use this for initialization
    void Start () 
    {
        // Activation has to come before GooglePlusStart, so that Social.localUser.Authenticate
        // goes through Play Games.
        PlayGamesPlatform.Activate();

        GooglePlusStart();
    }

    // Update is called once per frame
    void Update () 
    {
    }

    public void GooglePlusStart()
    {
        // authenticate user:
        Social.localUser.Authenticate((bool success) =>
            {
            });
    }

    public void ToAchievements()
    {
        if (Social.localUser.authenticated)
        {
            Social.ShowAchievementsUI();
        }
    }


    public void UnlockAchievement()
    {
        if (Social.localUser.authenticated)
        {
            Social.ReportProgress("YOUR_TEST_ACHIEVEMENT_ID", 100.0f, (bool success) => 
                {
                });
        }        
    }


    public void UnlockIncrementalAchievement()
    {
        if (Social.localUser.authenticated)
        {
            Social.ReportProgress("YOUR_INCREMENTAL_ACHIEVEMENT_ID", 80.0f, (bool success) => 
                {
                });
        }             
    }
}
