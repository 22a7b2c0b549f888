/*
 * Feeds the distribution test graph with values from RandomRangeSlope, using the inspector-set
 * skew and direction.
 */
using UnityEngine;

public class CurveTestScript : DistributionTestScript
{
    public float skew = 5.0f;
    public RandomFromDistribution.Direction_e direction;

    protected override float GetRandomNumber(float min, float max)
    {
        return RandomFromDistribution.RandomRangeSlope(min, max, skew, direction);
    }
}
