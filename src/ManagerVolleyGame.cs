/*
 * Holds menu and match settings on one object named "_Manager_Volley_", which persists across
 * scene loads. instance() looks that object up by name on every call and creates it with this
 * component when it is missing.
 */
using UnityEngine;

public class ManagerVolleyGame : MonoBehaviour
{
    public static float GetScreenScale()
    {
        // Scale against a 1920-pixel-wide reference; 1280 gives about 0.667.
        return (float)Screen.width / 1920f;
    }

    public static ManagerVolleyGame instance()
    {
        GameObject go = GameObject.Find("_Manager_Volley_");

        if (go == null)
        {
            go = new GameObject("_Manager_Volley_");
            DontDestroyOnLoad(go);
            go.AddComponent<ManagerVolleyGame>();
        }

        return go.GetComponent<ManagerVolleyGame>();
    }

    public void Dump()
    {
    }

    public void ResetAll()
    {
        // Only the total score is cleared; all other settings keep their values.
        score_total = 0;
    }

    public Menu.MenuPageId currentPage = Menu.MenuPageId.MAIN;
    public bool loadedFromMenu;
    public string levelName;
    public ManagerGame.GameplayDifficulty levelDifficulty;
    public ManagerGame.GameplayMode levelMode;
    public ManagerGesture.GestureMode playMode;
    public int chooseTeamA;
    public int chooseTeamB = 1;
    public bool isMale = true;
    public int requiredPlayersNum = 1;
    public int levelArcadeCount = 0;
    public bool wonLastTournamentMatch = false;
    public int score_total;
}
