namespace Brimerel.AiScripts
{
    /// <summary>
    /// Message between AIs; Content is a Base (Attack), a Field (Defend) or a List of Field
    /// (Pathing), see AI.Notify.
    /// </summary>
    public class AIMessage
    {
        public AIMessageType Type;
        public object Content;
    }

    /// <summary>
    /// Delivers messages to the listed AIs of one team that run a strategy (a disabled AI on a
    /// human base or a boss has none).
    /// </summary>
    public static class AIMessageSystem
    {
        public static void NotifyEveryone(int team, AIMessage message)
        {
            foreach (AI ai in AI.CurrentAIList.ToArray())
            {
                if (ai && ai.Team == team && ai.Strategy != null)
                {
                    ai.Notify(message);
                }
            }
        }

        public static void NotifySpecific(int team, int playerId, AIMessage message)
        {
            foreach (AI ai in AI.CurrentAIList.ToArray())
            {
                if (ai && ai.Team == team && ai.Player == playerId && ai.Strategy != null)
                {
                    ai.Notify(message);
                }
            }
        }
    }
}
