// Stand-in for the vehicle-physics package, not its code: the car's setup event, its axles and
// wheels, and the controller's inputs and throttle limits. The wheel and tyre simulation itself is
// not rebuilt; wheels report onGround as set on them.
using UnityEngine;

public class CarDynamics : MonoBehaviour
{
    public static event System.Action CarFinishedSetup;

    void Start()
    {
        if (CarFinishedSetup != null)
        {
            CarFinishedSetup();
        }
    }
}

public class Wheel : MonoBehaviour
{
    public float forwardGripFactor = 1f;
    public float sidewaysGripFactor = 1f;
    public bool onGround;
}

[System.Serializable]
public class Axle
{
    public Wheel[] wheels = new Wheel[0];
}

public class Axles : MonoBehaviour
{
    public Axle frontAxle = new Axle();
    public Axle rearAxle = new Axle();

    public int NumberOfWheelsOnGround()
    {
        int count = 0;
        foreach (Wheel wheel in frontAxle.wheels)
        {
            if (wheel.onGround) count++;
        }
        foreach (Wheel wheel in rearAxle.wheels)
        {
            if (wheel.onGround) count++;
        }
        return count;
    }
}

public class CarController : MonoBehaviour
{
    public float throttle;
    public float handbrakeInput;
    public bool isInDrift;
    public float maxThrottleInForward = 1f;
    public float maxThrottleInReverse = 1f;
}
