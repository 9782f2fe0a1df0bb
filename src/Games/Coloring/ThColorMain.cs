/*
 * Game controller for the coloring game. It creates its overlay from a prefab in Awake, builds the
 * shared game UI in Start, and forwards score updates to that overlay.
 */
using UnityEngine;

namespace Games.Coloring
{
    public class ThColorMain : AbstractGameController
    {
        public bool gamePaused { get; private set; }
        
        [SerializeField]
        private GameObject _gameOverlayPrefab;
        private GameOverlay _gameOverlay;
        
        private void Awake()
        {
            _gameOverlay = Instantiate(_gameOverlayPrefab).GetComponent<GameOverlay>();
        }

        private void Start()
        {   
            SetupGameUI();
        }

        public void UpdateScore(float score)
        {
            _gameOverlay.UpdateScore(score);
        }
    }
}
