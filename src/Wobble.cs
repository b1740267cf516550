using UnityEngine;

public class Wobble : MonoBehaviour
{
    private float t;
    public Wobble()
    {

    }

    public float Speed { get; set; }
    public float Amount { get; set; }

    void Update()
    {
        t += Time.deltaTime * Speed;

        // Rad2Deg converts radians to degrees, so Amount is a peak angle in radians. For example,
        // an Amount of 0.1 gives about 5.7 degrees.
        float x = Mathf.Rad2Deg * Amount * Mathf.Sin(t * 2.0f);
        float y = Mathf.Rad2Deg * Amount * Mathf.Cos(t);

        // The rotation is reset each frame so that the two Rotate calls apply an absolute pose and
        // do not pile up.
        gameObject.transform.localRotation = Quaternion.identity;
        gameObject.transform.Rotate(Vector3.right * x);
        gameObject.transform.Rotate(Vector3.up * y);
    }
}
