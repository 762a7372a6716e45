/*
 * Computes launch velocities for thrown objects under Unity's global gravity, either with a fixed
 * apex height or with a fixed launch speed aimed at a target.
 */
using UnityEngine;

public class ThrowingPhysics : MonoBehaviour
{
    public float maxVelocity = 1.0f;
    public float apexHeight = 5.0f;

    /// <summary>
    /// Ignores the y difference between the points, and the rise and the fall each take
    /// sqrt(2·apexHeight/g). With apexHeight 5 and g 9.81, each takes about 1.01 s, so the flight
    /// lasts about 2.02 s and the upward speed is about 9.9 m/s.
    /// </summary>
    public Vector3 InitialVelocityCalculationWithConstantHeight(Vector3 startingPosition, Vector3 endingPosition){
        float fallTime = Mathf.Sqrt(2.0f * apexHeight / Physics.gravity.magnitude); //height = 1/2 * t^2
        float flightTime = 2 * fallTime;
        float initialX = (endingPosition.x - startingPosition.x)/flightTime;
        float initialY = Physics.gravity.magnitude * (flightTime/2);
        float initialZ = (endingPosition.z - startingPosition.z)/flightTime;
        return new Vector3(initialX, initialY, initialZ);
    }
    public Vector3 InitialVelocityCalculation(Vector3 startingPosition, Vector3 endingPosition) 
    {
        
        float distanceXZ = Mathf.Sqrt(Mathf.Pow(startingPosition.x-endingPosition.x,2) + Mathf.Pow(startingPosition.z-endingPosition.z,2)); //d
        float height = endingPosition.y - startingPosition.y; //h
        
        //determine if there a valid solution for the throwing arch using starting position
        //if not then return no trajectory. It is too far away
        if(maxVelocity * maxVelocity - 2 * Physics.gravity.magnitude * height < 0)
        {
            return Vector3.zero;
        }
        //determine if the max speed wouldn't get the object to animate anywhere
        if( (maxVelocity * Mathf.Sqrt(maxVelocity * maxVelocity - 2.0f * Physics.gravity.magnitude * height))/Physics.gravity.magnitude < distanceXZ)
        {
            return Vector3.zero;
        }

        // Asin only covers -90 to 90 degrees, so targets at smaller x are mirrored to 180 degrees
        // minus that angle to point the right way.
        float heading = Mathf.Asin((endingPosition.z-startingPosition.z)/distanceXZ);
        if(endingPosition.x < startingPosition.x)
        {
            heading = 180 * Mathf.Deg2Rad - heading;
        }
        
        float phi = NewtonMethod(height,distanceXZ, maxVelocity);
        
        // The speed always equals maxVelocity: phi splits it into horizontal and vertical parts,
        // and heading splits the horizontal part between x and z.
        float localVx = maxVelocity * Mathf.Cos(phi) * Mathf.Cos(heading);
        float localVy = maxVelocity * Mathf.Sin(phi);
        float localVz = maxVelocity * Mathf.Cos(phi) * Mathf.Sin(heading);
        
        return new Vector3( localVx, localVy, localVz );
    }

    /// <summary>
    /// Runs ten fixed Newton steps from theta 0 on the trajectory equation multiplied by v²cos²θ,
    /// that is h·v²cos²θ − d·v²·sinθ·cosθ + g·d²/2 = 0, and returns the launch angle in radians.
    /// </summary>
    private float NewtonMethod(float h, float d, float v)
    {
        float theta = 0;
        float g = Physics.gravity.magnitude;
        for(int i = 0; i < 10; i++)
        {
            double f = (h * v * v * Mathf.Pow(Mathf.Cos(theta),2)) - (v * v * d * Mathf.Sin(theta)*Mathf.Cos(theta)) + ((1.0/2.0) * g * d * d);
            float derivative = (-2 * h * v * v * Mathf.Sin(theta) * Mathf.Cos(theta)) - (v * v * d * Mathf.Pow(Mathf.Cos(theta),2)) + (v * v * d * Mathf.Pow(Mathf.Sin(theta),2));
            theta = (float)(theta - f / derivative);
        }
        return theta;
    }
}
