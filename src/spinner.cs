using System;
using UnityEngine;

/// <summary>
/// Daily spin wheel: the start button spins it, it slows down and stops, and only then may the
/// needle read the segment under it. Each new spin lets the needle read again.
/// </summary>
public class spinner : MonoBehaviour
{
    public needle _needle;
    public float MinSpeed = 600f, MaxSpeed = 1200f; // degrees per second at the start
    public float Deceleration = 300f;                // degrees per second, each second
    [NonSerialized]
    public bool isStoped = false;
    float speed;

    public void StartSpin()
    {
        if (speed > 0)
        {
            return;
        }
        isStoped = false;
        _needle.isGetScore = false;
        _needle.StartButton.SetActive(false);
        speed = UnityEngine.Random.Range(MinSpeed, MaxSpeed);
    }

    void Update()
    {
        if (speed <= 0)
        {
            return;
        }
        transform.Rotate(Vector3.back, speed * Time.deltaTime);
        speed -= Deceleration * Time.deltaTime;
        if (speed <= 0)
        {
            speed = 0;
            isStoped = true;
        }
    }
}
