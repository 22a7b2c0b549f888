/*
 * Feeds the distribution test graph with samples from RandomRangeLinear, passing the inspector-set
 * slope.
 */
using UnityEngine;

public class LinearTestScript : DistributionTestScript
{
    public float slope = 1;

    protected override float GetRandomNumber(float min, float max)
    {
        return RandomFromDistribution.RandomRangeLinear(min, max, slope);
    }
}
