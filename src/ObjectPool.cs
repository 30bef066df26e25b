/*
 * Reuses instances of objectPrefab through a queue of inactive objects and instantiates a new one
 * only when the queue is empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ObjectPool : MonoBehaviour
{
    public GameObject objectPrefab;

    Queue<GameObject> availableObject = new Queue<GameObject>();

    public GameObject GetObjectFromPool()
    {
        // An empty queue gets one new instance; it goes through AddObjectToPool, so it is queued
        // inactive before it is taken and activated.
        if (availableObject.Count == 0)
            SpawnObject();

        GameObject gameObject = availableObject.Dequeue();
        gameObject.SetActive(true);
        return gameObject;
    }

    public void AddObjectToPool(GameObject objectInstance)
    {
        objectInstance.SetActive(false);
        availableObject.Enqueue(objectInstance);
    }

    void SpawnObject()
    {
        GameObject gameObject = Instantiate(objectPrefab);
        AddObjectToPool(gameObject);
    }
}
