/*
 * Shows the scrum steam particles only during the scrum game state and keeps them on the scrum's
 * position. OnChangeState is fed by game-state events and switches the particles on or off. While
 * they are on, DeltaUpdate re-reads the scrum position on each tick.
 */
using UnityEngine;

using PELRILOR.Rugby.GameEvents;

namespace PELRILOR.Rugby.Gameplay {
    public class ScrumSteam : PlayerParticle {
        public override void DeltaUpdate(float deltaTime) {
            base.DeltaUpdate(deltaTime);
            if (ParticlesEnabled) {
                transform.localPosition = Scrum.GetInstance().ScrumPosition;
            }
        }

        protected override void Start() {
            GameEventManager.Instance.AddEventListener<GameStateChange>(OnChangeState);
            base.Start();
        }

        protected override void OnDestroy() {
            base.OnDestroy();
            if (GameEventManager.Exists()) {
                GameEventManager.Instance.RemoveEventListener<GameStateChange>(OnChangeState);
            }
        }

        protected void OnChangeState(GameStateChange eventData) {
            // When GloballyEnabled is false, state changes are ignored, so the particles are
            // neither switched on nor off here.
            if (!GloballyEnabled()) {
                return;
            }
            Referee.GameState newState = eventData.NewState;
            switch (newState) {
                case Referee.GameState.Scrum: {
                        EnableParticles();
                        transform.localPosition = Scrum.GetInstance().ScrumPosition;
                        break;
                    }
                default:
                    DisableParticles();
                    break;
            }
        }
    }
}
