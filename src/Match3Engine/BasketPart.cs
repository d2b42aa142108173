/*
 * A block piece that passes matches next to it on to its FruitsBasket, and it can only be crushed
 * when the crush is forced.
 */
namespace Match3Engine
{
    public class BasketPart : Block
    {
        FruitsBasket _basket;

        public void Initialize(FruitsBasket basket)
        {
            Initialize();
            _basket = basket;
        }

        public void MatchNear(SessionAssistant.Solution solution)
        {
            _basket.AddFruits(solution);
        }

        public override void TryCrush(bool force = false)
        {
            if (force)
            {
                base.TryCrush(force);
            }
        }
    }
}
