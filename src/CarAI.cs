/*
 * Drives a physics car with four WheelColliders back toward the x lane it started in. Each frame
 * Update either powers every wheel or brakes to stay under a speed cap, steers the front wheels
 * toward the lane and spins the wheel meshes to match. Every 10 seconds the cap and torque are
 * redrawn from their allowed ranges.
 */
using UnityEngine;

public class CarAI : MonoBehaviour
{
   private Rigidbody rigBody;

    public WheelCollider wheelFR, wheelFL, wheelRL, wheelRR;
    public Transform wheelT_FR_Parent, wheelT_FL_Parent;
    public Transform wheelT_FR, wheelT_FL, wheelT_RR, wheelT_RL;
    public float maxTorqueAllowed, minTorqueAllowed;
    public float maxSpeedAllowed, minSpeedAllowed;
    /// <summary>
    /// Set in Awake, so with several cars it refers to whichever awoke last.
    /// </summary>
    public static CarAI instance;
    float laneX;
    float maxSpeed;
    float motorTorque;

    // Start is called before the first frame update
    void Start()
    {
        laneX = transform.position.x;
        maxSpeed = minSpeedAllowed;
        motorTorque = minTorqueAllowed;
        // Until the first redraw at 10 seconds the car runs on the minimum cap and torque.
        InvokeRepeating("ChangeSpeedAndTorque", 10, 10);
    }
    void ChangeSpeedAndTorque()
    {
        maxSpeed = Random.Range(minSpeedAllowed, maxSpeedAllowed);
        motorTorque = Random.Range(minTorqueAllowed, maxTorqueAllowed);
    }
    private void Awake()
    {
        instance = this;
        rigBody = GetComponent<Rigidbody>();
    }

    private void Update()
    {
        // While faster than the cap, all wheels coast with brake torque 100; otherwise they drive
        // with motorTorque and brakes released.
        if (rigBody.velocity.magnitude > maxSpeed)
        {
            wheelFL.motorTorque = 0;
            wheelFR.motorTorque = 0;
            wheelRL.motorTorque = 0;
            wheelRR.motorTorque = 0;
            wheelFL.brakeTorque = 100;
            wheelFR.brakeTorque = 100;
            wheelRL.brakeTorque = 100;
            wheelRR.brakeTorque = 100;
        }
        else
        {
            wheelFL.motorTorque = motorTorque;
            wheelFR.motorTorque = motorTorque;
            wheelRL.motorTorque = motorTorque;
            wheelRR.motorTorque = motorTorque;
            wheelFL.brakeTorque = 0;
            wheelFR.brakeTorque = 0;
            wheelRL.brakeTorque = 0;
            wheelRR.brakeTorque = 0;
        }
        UpdateSteerAngle();
        wheelT_FL_Parent.localEulerAngles = new Vector3(0, wheelFL.steerAngle, 0);
        wheelT_FR_Parent.localEulerAngles = new Vector3(0, wheelFL.steerAngle, 0);
        // rpm/60 gives revolutions per second, times 360 degrees and frame time: 120 rpm at 0.02 s
        // turns the mesh 14.4 degrees.
        wheelT_FL.Rotate((wheelFL.rpm / 60) * 360 * Time.deltaTime, 0, 0);
        wheelT_FR.Rotate((wheelFR.rpm / 60) * 360 * Time.deltaTime, 0, 0);
        wheelT_RL.Rotate((wheelRL.rpm / 60) * 360 * Time.deltaTime, 0, 0);
        wheelT_RR.Rotate((wheelRR.rpm / 60) * 360 * Time.deltaTime, 0, 0);
    }
    private void UpdateSteerAngle()
    {
        Vector3 targetDirection = new Vector3(laneX, transform.position.y, transform.position.z + 10.0f);
        targetDirection -= transform.position;
        float steerAngle = Vector3.Angle(transform.forward, targetDirection);
        steerAngle = Mathf.Clamp(steerAngle, 0, 30);
        // Vector3.Angle is unsigned, so the side comes from the right vector: at x 2 facing +z
        // with the lane at 0, the target is about 11 degrees off forward and 101 from right,
        // giving -11.
        steerAngle = Vector3.Angle(transform.right, targetDirection) > 90 ? -steerAngle : steerAngle;
        wheelFL.steerAngle = steerAngle;
        wheelFR.steerAngle = steerAngle;
    }
}
