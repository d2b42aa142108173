/*
 * Tracks the photo goal: a photo is collected once none of the slots it covers holds jelly. Update
 * works only while both this logic and the session are playing, and it rescans photos only when
 * the cached Jelly count changes. Each collected photo is removed from the cache and reported to
 * the session logic at once, while the local counter and HUD update only after its flight to the
 * goal panel. When the counter reaches the need, FinishRoutine stops this logic and asks the
 * session logic to check completion once no photo is cached.
 */
using UnityEngine;
using System.Collections;
using Match3Level;
using System.Linq;

namespace Match3Engine
{
    public class PhotoMiniLogic : LevelMiniLogic
    {
        int _prevJelliesCount;
        int _collectedCount;
        int _needCount;

        protected int _prevMovesCount = -1;

        /// <summary>
        /// Completion follows the cache, not the counter, so it turns true as soon as the last
        /// photo is removed from the cache.
        /// </summary>
        public override bool IsComplete
        {
            get
            {
                return !FieldAssistant.Instance.HasCachedItems(typeof(Photo));
            }
        }

        public int CollectedCount
        {
            get
            {
                return _collectedCount;
            }
        }

        public int NeedCollectCount
        {
            get
            {
                return _needCount;
            }
        }

        public override void Initialize(FieldData fd)
        {
            base.Initialize(fd);

            // Without photos, _needCount keeps its previous value (zero on a new or reset
            // component), so the first Update while playing already starts FinishRoutine.
            if (!FieldAssistant.Instance.HasCachedItems(typeof(Photo)))
                return;

            _needCount = FieldAssistant.Instance.GetCachedItems(typeof(Photo)).Count;

            _collectedCount = 0;

            _prevJelliesCount = 0;
        }

        public override void ResetAll()
        {
            base.ResetAll();

            _prevMovesCount = -1;
            _prevJelliesCount = 0;

            _collectedCount = 0;
            _needCount = 0;
        }

        protected void Update()
        {
            if (IsPlaying && SessionAssistant.Instance.IsPlaying)
            {
                _prevMovesCount = SessionAssistant.Instance.MovesCount;

                // собрали все фотографии
                if (_collectedCount >= _needCount)
                {
                    // FinishRoutine clears _playing before its first yield, so IsPlaying is false
                    // from the next frame and the routine starts only once.
                    StartCoroutine(FinishRoutine());
                    return;
                }

                // нужно проверить наличие фотографий
                int jelliesCount = FieldAssistant.Instance.GetCachedItemsCount(typeof(Jelly));
                // The scan is keyed to the Jelly count, starting from 0, since losing jelly is
                // what frees a photo.
                if (jelliesCount != _prevJelliesCount)
                {
                    _prevJelliesCount = jelliesCount;

                    var photos = FieldAssistant.Instance.GetCachedItems(typeof(Photo)).ToArray();

                    // перебираем текущюю коллекцию фотографий
                    // перебираем не на прямую, т.к. изменяем коллекцию
                    foreach (Photo ph in photos)
                    {
                        // проверим, есть ли желе на клетках занимаемых фотографией
                        bool hasJelly = false;
                        foreach (Slot s in ph.Slots)
                        {
                            // A null slot counts as free of jelly.
                            if (s && s.GetJelly())
                            {
                                hasJelly = true;
                                break;
                            }
                        }

                        // если желе есть то переходим к следующей проверке
                        if (hasJelly)
                            continue;

                        // уничтожаем и убираем с поля
                        ph.Crush(false);
                        // сообщаем, что фотография собрана
                        CollectPhoto(ph);
                    }
                }
            }
        }

        /// <summary>
        /// Коллекционируем фотографию.
        /// </summary>
        void CollectPhoto(Photo photo)
        {
            if (photo == null)
                return;

            // The panel position is read before the photo leaves the cache; with no position, the
            // count is added without a flight.
            var pos = HUDController.Instance.GetCollectPanelSlotPos((int)CollectItemId.Photo);
            FieldAssistant.Instance.RemoveCachedItem(photo);

            // увеличиваем цель
            SessionAssistant.logic.Collect(new CollectItemData()
            {
                id = (int)CollectItemId.Photo,
                manual = true
            });

            // анимируем перемищение к панели цели
            if (pos.HasValue)
            {
                var renderer = photo.GetComponentInChildren<MeshRenderer>();
                // Raising sortingOrder by 100 draws the flying photo in front of renderers with a
                // lower order.
                renderer.sortingOrder += 100;
                var anim = photo.GetComponent<FlyAnimation>();
                var delay = anim.FlyTo(pos.Value, photo.transform.localScale.x + 0.2f, 1, null);

                MonoSingleton<AudioAssistant>.Instance.Shot("MatchFly", 0.4f);
                // The counter is bumped after the delay FlyTo returns, plus 0.1 s.
                StartCoroutine(AddCollectSlotValue(photo.gameObject, (int)CollectItemId.Photo, 1, delay + 0.1f));
            }
            else
                StartCoroutine(AddCollectSlotValue(photo.gameObject, (int)CollectItemId.Photo, 1, 0f));
        }

        IEnumerator AddCollectSlotValue(GameObject go, int slotId, int count, float delay)
        {
            // processing stays raised from here until the photo is destroyed, paired with the
            // decrement below.
            SessionAssistant.Instance.processing++;
            yield return new WaitForSeconds(delay);

            // Because the counter grows only here, FinishRoutine starts only after the last
            // photo's delay has passed.
            _collectedCount += count;
            HUDController.Instance.SetCollectPanelSlotData(slotId, _collectedCount, _needCount);
            Destroy(go);
            SessionAssistant.Instance.processing--;
        }

        IEnumerator FinishRoutine()
        {
            _playing = false;

            while (!IsComplete)
            {
                yield return null;
            }

            SessionAssistant.logic.CheckComplete();
        }
    }
}
