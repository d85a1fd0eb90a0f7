/*
 * Scatters one copy of each listed prefab at a random point (x from -10 to 9, y from -5 to 4) and
 * pushes it with a random force, so each prefab needs a Rigidbody2D.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MenuItemForceScript : MonoBehaviour
{
    public List<GameObject> SpawnList;
    // Start is called before the first frame update
    void Start()
    {
        foreach (var prefab in SpawnList)
        {
            var item = Instantiate(prefab, new Vector2(UnityEngine.Random.Range(-10, 10), UnityEngine.Random.Range(-5, 5)),
                Quaternion.identity);
            item.GetComponent<Rigidbody2D>()
                .AddForce(new Vector2(UnityEngine.Random.Range(-40, 40), UnityEngine.Random.Range(-40, 40)));
        }
    }
}
