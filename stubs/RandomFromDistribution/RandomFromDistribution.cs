// Replaces the RandomFromDistribution library (no registry serves it): samples within [min, max] that follow a linear, power-curve, exponential or normal density, or a weighted choice; uniform draws come from UnityEngine.Random.
using System.Collections.Generic;
using UnityEngine;

public static class RandomFromDistribution
{
    // Which end of the range holds most of the samples.
    public enum Direction_e { Right, Left }

    // How much of an untruncated normal falls inside the range.
    public enum ConfidenceLevel_e { _95 }

    // Density a + slope*t over t in [0,1] (slope clamped to +-2 so it stays non-negative), sampled by its inverse CDF.
    public static float RandomRangeLinear(float min, float max, float slope)
    {
        float s = Mathf.Clamp(slope, -2f, 2f), a = 1f - s / 2f, u = Random.value;
        float t = Mathf.Abs(s) < 1e-6f ? u : (-a + Mathf.Sqrt(a * a + 2f * s * u)) / s;
        return min + (max - min) * Mathf.Clamp01(t);
    }

    // Density proportional to t^skew, t measured from the end opposite the direction.
    public static float RandomRangeSlope(float min, float max, float skew, Direction_e direction)
    {
        float t = System.MathF.Pow(Random.value, 1f / (skew + 1f));
        return FromEnd(min, max, t, direction);
    }

    // Exponential density with rate `exponent` per range, truncated to the range, highest at the named end.
    public static float RandomRangeExponential(float min, float max, float exponent, Direction_e direction)
    {
        float u = Random.value;
        float d = exponent < 1e-6f ? u : -System.MathF.Log(1f - u * (1f - System.MathF.Exp(-exponent))) / exponent;
        return FromEnd(min, max, 1f - Mathf.Clamp01(d), direction);
    }

    // Normal around the middle whose confidence interval is the range; draws outside it are drawn again.
    public static float RandomRangeNormalDistribution(float min, float max, ConfidenceLevel_e confidenceLevel)
    {
        const float z95 = 1.959964f;
        float mean = (min + max) / 2f, sigma = (max - min) / 2f / z95, x;
        do
        {
            float u1 = 1f - Random.value, u2 = Random.value;
            x = mean + sigma * Mathf.Sqrt(-2f * System.MathF.Log(u1)) * Mathf.Cos(2f * Mathf.PI * u2);
        } while (!(x >= min && x <= max));
        return x;
    }

    // An index chosen with probability proportional to its weight.
    public static int RandomChoiceFollowingDistribution(List<float> probabilities)
    {
        float total = 0f;
        foreach (var p in probabilities) total += p;
        float r = Random.Range(0f, total);
        for (int i = 0; i < probabilities.Count; i++)
        {
            r -= probabilities[i];
            if (r < 0f || (r <= 0f && probabilities[i] > 0f)) return i;
        }
        return probabilities.Count - 1;
    }

    static float FromEnd(float min, float max, float t, Direction_e direction)
    {
        return direction == Direction_e.Right ? min + (max - min) * t : max - (max - min) * t;
    }
}
