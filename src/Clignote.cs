using UnityEngine;

/// <summary>
/// The landing pad's marker on "EndMission": while the warning is on, its renderer blinks,
/// shown blinkTime seconds then hidden as long; setWarning turns it on or off, off leaving it shown.
/// </summary>
public class Clignote : MonoBehaviour {

    public bool isWarning;
    public float blinkTime = 0.5f;
    private Renderer myRenderer;
    private float count;

    void Awake()
    {
        myRenderer = GetComponent<Renderer>();
    }

    public void setWarning(bool warning)
    {
        isWarning = warning;
        count = 0f;
        myRenderer.enabled = true;
    }

    void Update()
    {
        if (isWarning)
        {
            count += Time.deltaTime;
            myRenderer.enabled = Mathf.Repeat(count, 2f * blinkTime) < blinkTime;
        }
    }
}
