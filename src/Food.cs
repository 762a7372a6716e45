/*
 * Tracks a food amount that callers eat through Consume. While some remains it raises onFoodEaten;
 * once the food runs out it raises onFoodDepleted, deregisters the food and destroys the object.
 */
using System;
using UnityEngine;

public interface IFood
{
    int Consume(int points);
    event Action onFoodEaten;
    event Action onFoodDepleted;
}

public class Food : MonoBehaviour, IFood
{
    public int maxFood;
    public int currentFood;

    public event Action onFoodEaten;
    public event Action onFoodDepleted;

    public int Consume (int points)
    {
        // Returns the amount actually removed: with 3 left and 5 asked, food clamps to 0 and 3 is
        // returned; with 0 left, nothing changes and 0 is returned.
        int initialFood = currentFood;
        if (currentFood > 0) {
            currentFood = Mathf.Max(currentFood - points, 0);
            if (currentFood > 0)
            {
                DispatchFoodEaten();
            }
            else
            {
                DispatchFoodDepleted();
                // tell RoomManager that this food was consumed so it can be added to list of food to respawn at game over
                FindObjectOfType<LevelSystemManager>().roomManager.RemoveFood(this.gameObject);
                // Destroy takes effect at the end of the frame, so the return below still runs.
                Destroy (this.gameObject);
            }
        }

        return initialFood - currentFood;
    }

    private void DispatchFoodEaten()
    {
        if (null != onFoodEaten)
        {
            onFoodEaten();
        }
    }

    private void DispatchFoodDepleted()
    {
        if (null != onFoodDepleted)
        {
            onFoodDepleted();
        }
    }
}
