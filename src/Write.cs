using UnityEngine;

/// <summary>
/// The mission texts on "Main Camera", drawn with the game's skin: the objective at the top left,
/// the instruction box while it is open and the reason given when a mission fails.
/// </summary>
public class Write : MonoBehaviour {

    /// <summary>The objective at the top left, with the number and flag that came with it.</summary>
    public string topLeftMsg;
    public int topLeftNb;
    public bool topLeftFlag;
    /// <summary>The instruction box's text while it is open (null once closed), the seconds it stays (0: until InstructionEnd) and the height of its middle, as a part of the screen's.</summary>
    public string instructionMsg;
    public float instructionA, instructionB;
    private float instructionClose;
    /// <summary>Set by a mission that fails, with the reason to show.</summary>
    public bool hasFailedExplication;
    public string failedExplication;

    public void ecrireTopLeft(string msg, int nb, bool flag)
    {
        topLeftMsg = msg;
        topLeftNb = nb;
        topLeftFlag = flag;
    }

    public void InstructionMsg(string msg, float a, float b)
    {
        instructionMsg = msg;
        instructionA = a;
        instructionB = b;
        instructionClose = Time.time + a;
    }

    public void InstructionEnd()
    {
        instructionMsg = null;
    }

    void Update()
    {
        if (!string.IsNullOrEmpty(instructionMsg) && instructionA > 0f && Time.time >= instructionClose)
        {
            InstructionEnd();
        }
    }

    void OnGUI()
    {
        GUI.skin = Config.guiskin;
        float w = Screen.width, h = Screen.height;
        if (!string.IsNullOrEmpty(topLeftMsg))
        {
            GUI.Label(new Rect(w * 0.02f, h * 0.02f, w * 0.5f, h * 0.1f), topLeftMsg);
        }
        if (!string.IsNullOrEmpty(instructionMsg))
        {
            GUI.Box(new Rect(w * 0.2f, h * (instructionB - 0.1f), w * 0.6f, h * 0.2f), instructionMsg);
        }
        if (hasFailedExplication)
        {
            GUI.Label(new Rect(w * 0.2f, h * 0.45f, w * 0.6f, h * 0.1f), failedExplication);
        }
    }
}
