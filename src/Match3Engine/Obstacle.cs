/*
 * Immovable field item whose only setting is passable.
 */
namespace Match3Engine
{
    public class Obstacle : Immovable
    {
        public bool passable;

        public override void Initialize()
        {
            
        }
    }
}
