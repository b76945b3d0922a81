using System;

namespace VisualizationDebug.WalkThrough.Blocks
{
    /// <summary>
    /// Secret wall. The map keeps it with the Bullet type, so the ship's touch takes it off the
    /// map through the bullet branch; that touch reports the secret found with "WTSecretDone".
    /// </summary>
    [Serializable]
    class WTBlockWTBlock : WTMapObject
    {
        public int SecretID { get; private set; }

        public void Init(int code)
        {
            SecretID = code;
        }

        public override bool GetCollision(int x, int y, int dX, int dY)
        {
            if (!base.GetCollision(x, y, dX, dY)) return false;
            _controller.StartEvent("WTSecretDone", this, EventArgs.Empty);
            return true;
        }
    }
}
