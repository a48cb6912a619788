using UnityEngine;

/// <summary>
/// The mission texts on "Main Camera": the objective at the top left, the instruction box and the
/// reason given when a mission fails. It keeps what the screen shows.
/// </summary>
public class Write : MonoBehaviour {

    /// <summary>The objective at the top left, with the number and flag that came with it.</summary>
    public string topLeftMsg;
    public int topLeftNb;
    public bool topLeftFlag;
    /// <summary>The instruction box's text while it is open (null once closed), with its two values.</summary>
    public string instructionMsg;
    public float instructionA, instructionB;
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
    }

    public void InstructionEnd()
    {
        instructionMsg = null;
    }
}
