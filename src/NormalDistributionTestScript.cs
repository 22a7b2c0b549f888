/*
 * Feeds the distribution test graph with samples from RandomRangeNormalDistribution between min
 * and max, using the chosen confidence level, 95 by default.
 */
using UnityEngine;

public class NormalDistributionTestScript : DistributionTestScript
{
    public RandomFromDistribution.ConfidenceLevel_e conf_level = RandomFromDistribution.ConfidenceLevel_e._95;

    protected override float GetRandomNumber(float min, float max)
    {
        return RandomFromDistribution.RandomRangeNormalDistribution(min, max, conf_level);
    }
}
