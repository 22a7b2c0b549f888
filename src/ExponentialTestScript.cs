/*
 * Feeds the distribution test graph with samples from RandomRangeExponential, passing the
 * inspector-set exponent and direction with each bound.
 */
using UnityEngine;

public class ExponentialTestScript : DistributionTestScript
{
    public float exponent = 2.0f;
    public RandomFromDistribution.Direction_e direction;

    protected override float GetRandomNumber(float min, float max)
    {
        return RandomFromDistribution.RandomRangeExponential(min, max, exponent, direction);
    }
}
