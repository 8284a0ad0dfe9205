/*
 * Samples a height line with points every segmentsLength along x, from startPoint up to but not
 * including startPoint + length. Each y comes from Perlin noise mapped to about -1…1 and scaled by
 * amplitude.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
public static class Noise
{
    public static List<Vector2> Generate(float startPoint, float segmentsLength, float length, int seed, float frequency, float amplitude)
    {
        List<Vector2> points = new List<Vector2>();
        for (float x = startPoint; x < startPoint + length; x += segmentsLength)
        {
            float y = 0f;
            // frequency
            System.Random rand = new System.Random(seed);
            float offset = rand.Next(-100000, 100000);
            float v = (x + offset) * frequency;
            float noiseValue = Mathf.PerlinNoise(v, 0f) * 2 - 1;
            y += noiseValue * amplitude;
            Vector2 p = new Vector2(x, y);
            points.Add(p);
        }
        return points;
    }
}
