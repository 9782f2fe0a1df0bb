/*
 * Wraps a single TherapyScenarios value set at construction.
 */
namespace Games
{
    public class ScenarioSettigs
    {
        public TherapyScenarios scenario;

        public ScenarioSettigs(TherapyScenarios scenario)
        {
            this.scenario = scenario;
        }
    }
}
