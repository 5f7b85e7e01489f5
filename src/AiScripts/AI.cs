using System.Collections.Generic;
using Brimerel;
using Brimerel.BaseScripts;
using Brimerel.GenerationScripts;
using UnityEngine;

namespace Brimerel.AiScripts
{
    public class AI : MonoBehaviour
    {
        // AI class is the controller of the AI
        // It contols and updates the current AI state

        // CurrentAIList is a functionality of the AI to find one another
        // It is used by the attack strategy

        public static List<AI> CurrentAIList;

        public int Player;
        public int Team;
        public float Radius = 25;
        public AIDifficulty Difficulty;
        public Base OwnBase;
        public AIStrategy Strategy;

        public StrategyVariables StrategyVars;

        public enum AIState
        {
            None,
            BaseAttack,
            Defense,
            IsHelpingOther,
            Attacking = BaseAttack,
            Defending = Defense
        }

        protected AIState CurrentAiState;
        protected AIState PreviousAiState;

        protected bool Alarm;   // is defense needed?

        private void Awake()
        {
            // add AI instances to list
            if (CurrentAIList == null)
            {
                CurrentAIList = new List<AI>();
            }
            // Added in Awake so every AI is listed before any Start or FixedUpdate looks for the
            // others.
            CurrentAIList.Add(this);
        }

        private void Start()
        {
            // instantiate strategy variables and the current AI strategy

            StrategyVars = new StrategyVariables(this, Player, Team);

            // Hard uses the advanced strategy; unknown difficulties fall back to the easy strategy.
            switch (Difficulty)
            {
                case AIDifficulty.Easy:
                    Strategy = new BasicStrategy(StrategyVars, OwnBase);
                    break;

                case AIDifficulty.Medium:
                    Strategy = new AdvancedStrategy(StrategyVars, OwnBase);
                    break;

                case AIDifficulty.Hard:
                    Strategy = new AdvancedStrategy(StrategyVars, OwnBase);
                    break;

                default:
                    Strategy = new BasicStrategy(StrategyVars, OwnBase);
                    break;
            }

        }

        /// <summary>
        /// Runs on the physics tick. If FixedUpdate runs before Start has set Strategy, it is built
        /// here so the calls below have one.
        /// </summary>
        private void FixedUpdate()
        {
            // AI class update function
            // Updates the AI state and calls the current strategy's attack or defend function

            if(Strategy == null)
            {
                StrategyVars = new StrategyVariables(this, Player, Team);

                switch (Difficulty)
                {
                    case AIDifficulty.Easy:
                        Strategy = new BasicStrategy(StrategyVars, OwnBase);
                        break;

                    case AIDifficulty.Medium:
                        Strategy = new AdvancedStrategy(StrategyVars, OwnBase);
                        break;

                    case AIDifficulty.Hard:
                        Strategy = new AdvancedStrategy(StrategyVars, OwnBase);
                        break;

                    default:
                        Strategy = new BasicStrategy(StrategyVars, OwnBase);
                        break;
                }
            }

            // executes periodic tasks like unit pathing
            Strategy.CleanUpInvertedPaths();

            // determine whether to attack or defend
            Alarm = Strategy.IsDefenseNeeded();
            // Defence takes priority: the strategy attacks only when IsDefenseNeeded returns
            // false.
            Strategy.UpdateAIState(Alarm ? AIState.Defending : AIState.Attacking);

            // run module
            if (Strategy.CurrentAiState == AIState.Attacking)
            {
                Strategy.Attack();
            }
            else
            {
                Strategy.Defend();
            }

        }

        /// <summary>
        /// Each message type expects a matching Content type (Base, Field or List&lt;Field&gt;).
        /// With any other type, the as cast passes null to the strategy.
        /// </summary>
        public void Notify(AIMessage message)
        {
            // distributes the received message according to its type to the adequate receiver of the strategy

            switch (message.Type)
            {
                case AIMessageType.Attack:
                    // send message receiver to attack manager
                    Strategy.JoinAttack(message.Content as Base);
                    break;
                case AIMessageType.Defend:
                    Strategy.JoinHelp(message.Content as Field);
                    break;

                case AIMessageType.Pathing:
                    Strategy.JoinRepath(message.Content as List<Field>);
                    break;
            }
        }

        /// <summary>
        /// Message delivery is scoped to this AI's team.
        /// </summary>
        public void SendToAll(AIMessage message)
        {
            // send a message to all ais
            AIMessageSystem.NotifyEveryone(Team, message);
        }

        public void SendTo(AIMessage message, int playerId)
        {
            AIMessageSystem.NotifySpecific(Team, playerId, message);
        }

        private void OnDestroy()
        {
            // Clean up, destroy the strategy's singleton instances

            if (Strategy != null)
            {
                // The strategy must release its own resources before this AI is removed from the
                // shared list.
                Strategy.OnDestroy();
            }

            CurrentAIList.Remove(this);
        }
    }


    // Strategy informations, which the current module needs from the AI

    public struct StrategyVariables
    {
        public AI Script;

        public int Player;

        public int Team;

        public StrategyVariables(AI script, int player, int team)
        {
            Script = script;
            Player = player;
            Team = team;
        }
    }
}
