/*
 * Each frame, reads the material's _WaveAndDistance vector, moves x up and y down by random steps
 * scaled by frame time and the w strength, then writes it back.
 */
using System;
using UnityEngine;
[System.Serializable]
public class WaveOffsetAnimator : MonoBehaviour
{
    public virtual void Start()
    {
    }
    public virtual void Update()
    {
        Vector4 waveAndDistance = GetComponent<Renderer>().material.GetVector("_WaveAndDistance");
        float strength = waveAndDistance.w;
        // Example: deltaTime 0.02, strength 0.5 and random 0.4 add 0.004 to x.
        waveAndDistance.x = waveAndDistance.x + Time.deltaTime * strength * UnityEngine.Random.value;
        waveAndDistance.y = waveAndDistance.y - Time.deltaTime * strength * UnityEngine.Random.value;
        GetComponent<Renderer>().material.SetVector("_WaveAndDistance", waveAndDistance);
    }
    public virtual void Main()
    {
    }
}
