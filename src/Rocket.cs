using UnityEngine;

/// <summary>
/// A rocket fired by WeaponSystem: it flies forward, gaining speed from the helicopter's speed up
/// to MAX_VITESSE, and while it has a seeker head (isTeteChercheuse) it turns towards
/// currentTarget, at most VitesseChercheuseX degrees a second in pitch and VitesseChercheuseY in yaw.
/// </summary>
public class Rocket : MonoBehaviour
{
    public float MAX_VITESSE = 120f;
    public float VitesseChercheuseX = 40f;
    public float VitesseChercheuseY = 40f;
    public Transform currentTarget;
    public bool isTeteChercheuse = true;
    float vitesse;
    float acceleration = 60f; // speed gained each second until MAX_VITESSE

    /// <summary>The rocket leaves at the helicopter's forward speed.</summary>
    public void SetInit(float initialSpeed)
    {
        vitesse = initialSpeed;
    }

    void Update()
    {
        vitesse = Mathf.MoveTowards(vitesse, MAX_VITESSE, acceleration * Time.deltaTime);
        if (isTeteChercheuse && currentTarget != null)
        {
            Vector3 local = transform.InverseTransformDirection(currentTarget.position - transform.position);
            float yaw = Mathf.Atan2(local.x, local.z) * Mathf.Rad2Deg;
            float pitch = -Mathf.Atan2(local.y, Mathf.Sqrt(local.x * local.x + local.z * local.z)) * Mathf.Rad2Deg;
            float stepX = VitesseChercheuseX * Time.deltaTime;
            float stepY = VitesseChercheuseY * Time.deltaTime;
            transform.Rotate(Vector3.up * Mathf.Clamp(yaw, -stepY, stepY), Space.World);
            transform.Rotate(Vector3.right * Mathf.Clamp(pitch, -stepX, stepX), Space.Self);
        }
        transform.position += transform.forward * vitesse * Time.deltaTime;
    }
}
