/*
 * Builds and owns a match-3 board at run time. CreateField turns a Field and its level data into
 * slot objects on a grid centred on this object, links each slot to its four neighbours, fills the
 * slots with chips, lays the level's items on top, pairs portals and puts a generator on the
 * topmost slot of each column. GetSlot finds slots through a private x, y array. allSlots and
 * allSlotsForChip are filled here, while the chip and item lists and the type-keyed cache are only
 * read and cleared here. Update steps SlotGravity every frame while a board exists, and
 * ClearField, reached through RemoveField or RemoveFieldImmediately and called first by
 * CreateField when a board is present, destroys the slot and chip objects and empties every
 * registry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Match3Engine
{
    /// <summary>
    /// Owns the board: builds it from the level's field, keeps the slots and the registries of live chips and
    /// items, answers queries about slots, and makes new chips.
    /// </summary>
    public class FieldAssistant : MonoSingleton<FieldAssistant>
    {
        [NonSerialized] public Field field;
        [NonSerialized] public Match3Level.FieldData fieldData;
        /// <summary>
        /// Distance in world units between neighbouring slot centres; GetSlotPosition multiplies
        /// cell offsets by it.
        /// </summary>
        public float slotOffset = 0.7f;

        public List<Slot> allSlots = new List<Slot>();
        public List<SlotForChip> allSlotsForChip = new List<SlotForChip>();
        public List<Chip> allChips = new List<Chip>();
        public List<Berry> allBerries = new List<Berry>();
        public List<Bomb> allBombs = new List<Bomb>();
        public List<Rainbow> allRainbows = new List<Rainbow>();
        public List<Juice> allJuices = new List<Juice>();
        public List<Nut> allNuts = new List<Nut>();
        public List<Shovel> allShovels = new List<Shovel>();
        public List<Bubble> allBubbles = new List<Bubble>();

        /// <summary>
        /// Registry of live items keyed by exact runtime type, so an item cached as a subclass is
        /// not found under its base type.
        /// </summary>
        private readonly Dictionary<Type, List<MonoBehaviour>> _cache = new Dictionary<Type, List<MonoBehaviour>>();

        public int FieldWidth
        {
            get { return this.field != null ? this.field.width : 0; }
        }

        public int FieldHeight
        {
            get { return this.field != null ? this.field.height : 0; }
        }

        /// <summary>
        /// Adds the item to its type's list once; caching the same item again leaves the list
        /// unchanged.
        /// </summary>
        public void CacheItem(MonoBehaviour item)
        {
            var list = ForceCachedItemsList(item.GetType());
            if (!list.Contains(item))
                list.Add(item);
        }

        /// <summary>
        /// Does nothing when the item's type was never cached or the item is not in its list.
        /// </summary>
        public void RemoveCachedItem(MonoBehaviour item)
        {
            List<MonoBehaviour> list;
            if (_cache.TryGetValue(item.GetType(), out list))
                list.Remove(item);
        }

        /// <summary>The live list of cached items of the type, made when there is none.</summary>
        public List<MonoBehaviour> ForceCachedItemsList(Type type)
        {
            List<MonoBehaviour> list;
            if (!_cache.TryGetValue(type, out list))
                _cache[type] = list = new List<MonoBehaviour>();
            return list;
        }

        /// <summary>A copy of the cached items of the type; empty when there are none.</summary>
        public List<MonoBehaviour> GetCachedItems(Type type)
        {
            // Returning a copy lets callers cache or remove items while looping over the result.
            return new List<MonoBehaviour>(ForceCachedItemsList(type));
        }

        public bool HasCachedItems(Type type)
        {
            return GetCachedItemsCount(type) > 0;
        }

        /// <summary>
        /// Asking for the count of an unseen type stores an empty list for it through
        /// ForceCachedItemsList.
        /// </summary>
        public int GetCachedItemsCount(Type type)
        {
            return ForceCachedItemsList(type).Count;
        }

        /// <summary>
        /// Grid of slots by x, y; holes stay null, and the array is null while no board exists,
        /// which GetSlot and Update test for.
        /// </summary>
        private Slot[,] _slots;

        /// <summary>The slot at x, y; null off the board or on a hole.</summary>
        public Slot GetSlot(int x, int y)
        {
            // Bounds come from the array itself, not from field, so a cleared board answers null
            // everywhere.
            if (_slots == null || x < 0 || y < 0 || x >= _slots.GetLength(0) || y >= _slots.GetLength(1))
                return null;
            return _slots[x, y];
        }

        /// <summary>Where the slot at x, y stands: the board is centred on this object.</summary>
        public Vector3 GetSlotPosition(int x, int y)
        {
            // Each axis is centred on this object: with width 9 and slotOffset 0.7, x 0 lands at
            // -2.8 and x 8 at 2.8; with width 8, x 0 lands at -2.45. Higher y is higher in the
            // world.
            return transform.position + new Vector3((x - (FieldWidth - 1) / 2f) * slotOffset, (y - (FieldHeight - 1) / 2f) * slotOffset, 0);
        }

        /// <summary>
        /// Builds the board of a level: a slot for each cell that has one (the first line of the level file is
        /// the top row), its neighbours and walls, and a chip in each slot, drawn from ChipSet so that the board
        /// starts with no ready match.
        /// </summary>
        public void CreateField(Field f, Match3Level.FieldData data)
        {
            // The old board is destroyed at once rather than at frame end, so its objects are gone
            // and its registries empty before the new slots are added.
            if (_slots != null)
                RemoveFieldImmediately();
            // The items are made with the count the level's session starts from.
            SessionAssistant.Instance.EventCount = 0;
            field = f;
            fieldData = data;
            _slots = new Slot[f.width, f.height];
            for (int i = 0; i < data.lines.Count && i < f.height; i++)
            {
                int y = f.height - 1 - i;
                var cells = data.lines[i].cells;
                for (int x = 0; x < cells.Count && x < f.width; x++)
                {
                    if (cells[x].hole)
                        continue;
                    // Only real slots get their walls recorded; the field arrays keep false for
                    // holes.
                    f.slots[x, y] = true;
                    f.wallsV[x, y] = cells[x].wallRight;
                    f.wallsH[x, y] = cells[x].wallTop;
                    var go = new GameObject("Slot " + x + "_" + y);
                    go.transform.SetParent(transform, false);
                    go.transform.position = GetSlotPosition(x, y);
                    var slot = go.AddComponent<Slot>();
                    slot.x = x;
                    slot.y = y;
                    var slotForChip = go.AddComponent<SlotForChip>();
                    slotForChip.slot = slot;
                    _slots[x, y] = slot;
                    allSlots.Add(slot);
                    allSlotsForChip.Add(slotForChip);
                }
            }
            // Neighbours are linked only after every slot exists; a hole or the board edge gives a
            // null link.
            foreach (var slot in allSlots)
            {
                slot.topSlot = GetSlot(slot.x, slot.y + 1);
                slot.bottomSlot = GetSlot(slot.x, slot.y - 1);
                slot.leftSlot = GetSlot(slot.x - 1, slot.y);
                slot.rightSlot = GetSlot(slot.x + 1, slot.y);
            }
            // Filling from the bottom row up, left to right, ensures that the two slots to the
            // left and the two below already hold chips when NewChipIdWithoutMatch checks them.
            foreach (var slot in allSlots.OrderBy(s => s.y).ThenBy(s => s.x))
            {
                // The row is mapped back to its data line as above, which is in range because a
                // slot exists only for a line that was read.
                var cell = data.lines[f.height - 1 - slot.y].cells[slot.x];
                // These cells hold a block that takes the chip's place, so they get no chip and
                // field.chips keeps 0 there.
                if (cell.stone > 0 || cell.bottle > 0 || cell.bubbleBottle || cell.gardenBox > 0 || cell.fruitbox > 0)
                    continue;
                // A chip id of 0 or more in the cell is used as given; a negative one asks for a
                // random berry that makes no run.
                int id = cell.chip >= 0 ? cell.chip : NewChipIdWithoutMatch(slot.x, slot.y);
                f.chips[slot.x, slot.y] = id;
                var pos = slot.transform.position;
                // The id picks the kind: the nut id makes a nut, Jam a juice, 21 to 25 a bomb of
                // radius 0 to 4, and anything else a berry.
                slot.SetChip(id == (int)ChipSet.ChipId.ChipIdXmas_Nut ? GetNewNut(slot.x, slot.y, pos)
                    : id == (int)CollectItemId.Jam ? GetNewJuice(slot.x, slot.y, pos)
                    : id >= 21 && id <= 25 ? GetNewBombByRadius(slot.x, slot.y, pos, id) : GetNewBerry(slot.x, slot.y, pos, id));
            }
            // Portals are gathered while items are placed so that they can be paired once all of
            // them exist.
            var portals = new List<Portal>();
            foreach (var slot in allSlots)
                PlaceItems(slot, data.lines[f.height - 1 - slot.y].cells[slot.x], portals);
            // Slots sharing the same photo number above 0 form one photo per number; 0 means no
            // photo.
            foreach (var group in allSlots.GroupBy(s => data.lines[f.height - 1 - s.y].cells[s.x].photo).Where(g => g.Key > 0))
                PlacePhoto(group.ToList());
            foreach (var input in portals.Where(p => p.isInput))
            {
                // Each input is linked both ways to the portal whose id is the negative of its
                // own, for example 3 with -3; First throws InvalidOperationException when the
                // level has no such partner.
                input.Connected = portals.First(p => p.id == -input.id);
                input.Connected.Connected = input;
            }
            // A slot with no slot above it in its column gets a SlotGenerator, so a slot just
            // under a hole gets none if any slot exists higher in that column.
            foreach (var slot in allSlots)
                if (!allSlots.Exists(s => s.x == slot.x && s.y > slot.y))
                    slot.gameObject.AddComponent<SlotGenerator>().slot = slot;
            // Gravity state is rebuilt only after the whole board, items included, is in place,
            // and then the camera is asked to show it.
            SlotGravity.Reshading();
            MonoSingleton<FieldCamera>.Instance.ShowField();
        }

        private void Update()
        {
            // Gravity runs only while a board exists; ClearField sets the grid to null, which
            // stops it.
            if (_slots != null)
                SlotGravity.Step();
        }

        /// <summary>An item of the board made from its view Items/&lt;view&gt;, laid on the slot.</summary>
        private T NewItem<T>(string view, Slot slot) where T : Component
        {
            // The prefab is loaded from Resources by view name and parented to the slot, so
            // destroying the slot destroys the item too; its world position is then set to the
            // slot's.
            var item = Instantiate(Resources.Load<GameObject>("Items/" + view), slot.transform, false).GetComponent<T>();
            item.transform.position = slot.transform.position;
            return item;
        }

        private T NewBlock<T>(string view, Slot slot, int level) where T : Block
        {
            var block = NewItem<T>(view, slot);
            block.slot = slot;
            block.level = level;
            // field.blocks keeps one level per cell, so when a cell gets several blocks, such as a
            // block and a roller, the last one placed wins.
            field.blocks[slot.x, slot.y] = level;
            slot.SetBlock(block);
            return block;
        }

        /// <summary>Lays on the slot what its cell holds: chips that are creatures, blocks, layers, portals and markers.</summary>
        private void PlaceItems(Slot slot, Match3Level.CellData cell, List<Portal> portals)
        {
            int x = slot.x, y = slot.y;
            // Every slot gets a border, whatever its cell holds.
            var border = NewItem<FieldBorder>("FieldBorder", slot);
            border.slot = slot;
            border.Initialize();
            // An empty, cat or mud cell swaps the chip made in CreateField for one of those kinds;
            // empty wins over cat, and cat wins over mud.
            if (cell.empty || cell.cat > 0 || !string.IsNullOrEmpty(cell.mud))
            {
                var old = slot.GetChip();
                var chip = cell.empty ? NewChip("Empty", -1, slot.transform.position)
                    : cell.cat > 0 ? NewChip("Cat", -1, slot.transform.position) : NewChip("Ground", (int)CollectItemId.Ground, slot.transform.position);
                old.HideChip();
                slot.SetChip(chip);
                if (cell.cat > 0)
                {
                    var cat = chip.GetComponent<Cat>();
                    cat.behType = cell.cat;
                    cat.Initialize();
                }
                else if (!cell.empty)
                {
                    var ground = chip.GetComponent<Ground>();
                    // The lock power joins all digits of the mud text into one number, so coins3
                    // gives 3 and a1b2 gives 12, and text with no digit gives 0; any text
                    // containing coins gives one jewel.
                    ground.LockPower = cell.mud.Count(char.IsDigit) > 0 ? int.Parse(new string(cell.mud.Where(char.IsDigit).ToArray())) : 0;
                    ground.Jewels = cell.mud.Contains("coins") ? 1 : 0;
                    ground.Initialize();
                }
            }
            if (cell.jelly > 0)
            {
                var jelly = NewItem<Jelly>("Jelly", slot);
                jelly.slot = slot;
                jelly.level = cell.jelly;
                field.jellies[x, y] = cell.jelly;
                jelly.Initialize();
            }
            // A plain block is skipped when the cell has a multi-block, which then takes its level
            // from cell.block.
            if (cell.block > 0 && string.IsNullOrEmpty(cell.multiBlock))
                NewBlock<Block>("Block", slot, cell.block).Initialize();
            if (cell.stone > 0)
                NewBlock<Stone>("Stone", slot, cell.stone).Initialize();
            if (cell.colorBlock > 0)
            {
                var block = NewBlock<ColorBlock>("ColorBlock", slot, cell.colorBlock);
                block.color = cell.color;
                block.Initialize();
            }
            if (cell.gardenBox > 0)
                NewBlock<GardenBox>("GardenBox", slot, cell.gardenBox).Initialize();
            if (cell.fruitbox > 0)
            {
                var box = NewBlock<Fruitbox>("Fruitbox", slot, cell.fruitbox);
                // A fruitbox takes the cell's chip id as its kind, and a negative chip becomes 0.
                box.id = Math.Max(0, cell.chip);
                box.Initialize();
            }
            if (cell.bottle > 0)
                NewBlock<Bottle>("Bottle", slot, cell.bottle).Initialize();
            if (!string.IsNullOrEmpty(cell.multiBlock))
            {
                // The size text is width x height, so 2x3 gives width 2 and height 3; the level is
                // at least 1 even when cell.block is 0.
                var block = NewBlock<MultiBlock>("MultiBlock", slot, Math.Max(1, cell.block));
                var size = cell.multiBlock.Split('x');
                block.width = int.Parse(size[0]);
                block.height = int.Parse(size[1]);
                block.Initialize();
            }
            if (cell.basket > 0)
            {
                var basket = NewItem<FruitsBasket>("FruitsBasket", slot);
                basket.id = (int)CollectItemId.Basket;
                // The basket covers a 2 by 2 square to the right and up: this slot, the one at
                // x+1, the one at y+1 and the diagonal one each get a BasketPart block of level 1,
                // which also sets field.blocks there.
                var parts = new[] { slot, GetSlot(x + 1, y), GetSlot(x, y + 1), GetSlot(x + 1, y + 1) }
                    .Select(s => NewBlock<BasketPart>("BasketPart", s, 1)).ToArray();
                foreach (var part in parts)
                    part.Initialize(basket);
                // basketFruits is a comma-separated list of ints, such as 1,2,3.
                basket.Init(cell.basket, cell.basketFruits.Split(',').Select(int.Parse).ToArray(), parts, x, y);
            }
            if (cell.bubbleBottle)
            {
                var bottle = NewItem<BubbleBottle>("BubbleBottle", slot);
                bottle.SetSlot(slot);
                bottle.Initialize();
            }
            if (cell.yogurt > 0)
            {
                var honey = NewItem<Honey>("Honey", slot);
                honey.slot = slot;
                slot.SetHoney(honey);
                honey.OnPoolExit();
                // The lock power is one less than the yogurt value, so yogurt 1 gives 0 and yogurt
                // 3 gives 2.
                honey.SetLockPower(cell.yogurt - 1);
                honey.Initialize();
            }
            // A soil cell also enters here; with no lock or shell power of its own,
            // SetLockAndShell then makes nothing.
            if (cell.lockPower > 0 || cell.shell > 0 || cell.soil > 0)
                SetLockAndShell(slot.GetChip(), x, y, cell.lockPower, cell.shell);
            if (cell.soil > 0)
            {
                var soil = NewItem<Soil>("Soil", slot);
                soil.SetPower(cell.soil);
                soil.SetChip(slot.GetChip());
                // The soil is stored as the chip's shell, so it replaces any shell set just above
                // from cell.shell.
                slot.GetChip().shell = soil;
            }
            if (cell.portal != 0)
            {
                var portal = NewItem<Portal>("Portal", slot);
                portal.slot = slot;
                // Portal ids are signed, and CreateField pairs each input with the portal of the
                // opposite id.
                portal.id = cell.portal;
                portal.Initialize();
                portals.Add(portal);
            }
            if (cell.obstacle)
                NewItem<Obstacle>("Obstacle", slot).slot = slot;
            if (cell.collector)
                NewItem<Collector>("Collector", slot).slot = slot;
            if (cell.lizardHole)
            {
                var hole = NewItem<LizardHole>("LizardHole", slot);
                hole.slot = slot;
                hole.color = cell.lizardColor;
                hole.Initialize();
            }
            if (cell.roller)
            {
                var roller = NewBlock<Roller>("Roller", slot, 1);
                roller.color = cell.color;
                roller.directionX = cell.rollerDirX;
                roller.directionY = cell.rollerDirY;
                roller.charge = cell.rollerCharge;
                roller.Initialize();
            }
            // colorBottle is an index into fieldData.colorBottles, and a negative value means the
            // cell has none.
            if (cell.colorBottle >= 0)
            {
                var bottle = NewBlock<ColorBottle>("ColorBottle", slot, 1);
                slot.SetColorBottle(bottle);
                bottle.Initialize();
                bottle.Initialize(fieldData.colorBottles[cell.colorBottle]);
            }
            if (cell.snail)
            {
                var snail = NewItem<Snail>("Snail", slot);
                snail.SetSlot(slot);
                snail.Initialize(cell);
            }
        }

        /// <summary>A photo over the slots, drawn only over them.</summary>
        private void PlacePhoto(List<Slot> slots)
        {
            // The photo is parented to the first slot of the group.
            var photo = NewItem<Photo>("Photo", slots[0]);
            int minX = slots.Min(s => s.x), minY = slots.Min(s => s.y);
            int maxX = slots.Max(s => s.x), maxY = slots.Max(s => s.y);
            photo.Slots = slots;
            // The map spans the group's bounding box: slots at (2,3), (4,3) and (3,5) give a box
            // from (2,3) to (4,5) and a 3 by 3 map, all false as allocated.
            photo.SpriteGrid.CellMap = new bool[maxX - minX + 1, maxY - minY + 1];
            photo.SetRect(new Point(minX, minY), new Point(maxX, maxY));
            photo.SetOffset(0, 0);
            photo.SetSprite(Resources.Load<Sprite>("Photos/" + fieldData.photoFragment.photoId));
            // Each covered cell is marked 1 in field.photo, while cells of the box outside the
            // group stay 0.
            foreach (var s in slots)
                field.photo[s.x, s.y] = 1;
            photo.Initialize();
        }

        private int NewChipIdWithoutMatch(int x, int y)
        {
            // Up to 20 redraws avoid a run of three with the two chips to the left or the two
            // below, so with two id-2 berries on the left a draw of 2 is redrawn; if every try
            // fails, the last id is kept even if it makes a run.
            int id = ChipSet.GetRandomBerryId();
            for (int tries = 0; tries < 20 && (MakesRun(id, x - 1, y, x - 2, y) || MakesRun(id, x, y - 1, x, y - 2)); tries++)
                id = ChipSet.GetRandomBerryId();
            return id;
        }

        private bool MakesRun(int id, int x1, int y1, int x2, int y2)
        {
            var a = GetSlot(x1, y1);
            var b = GetSlot(x2, y2);
            // Unity's object truth test makes a missing slot or chip count as no run.
            return a && b && a.GetChip() && b.GetChip() && a.GetChip().id == id && b.GetChip().id == id;
        }

        /// <summary>Takes the board away at the end of the frame.</summary>
        public void RemoveField()
        {
            ClearField(false);
        }

        /// <summary>Takes the board away at once.</summary>
        public void RemoveFieldImmediately()
        {
            ClearField(true);
        }

        /// <summary>
        /// now picks DestroyImmediate over Destroy. Either way only chips still parented to this
        /// object and the slot objects, with their children, are destroyed, and the grid and
        /// registries are emptied at once.
        /// </summary>
        private void ClearField(bool now)
        {
            var objects = new List<GameObject>();
            foreach (var chip in allChips)
                if (chip && chip.transform.parent == transform)
                    objects.Add(chip.gameObject);
            foreach (var slot in allSlots)
                if (slot)
                    objects.Add(slot.gameObject);
            foreach (var o in objects)
            {
                if (now)
                    DestroyImmediate(o);
                else
                    Destroy(o);
            }
            // Clearing the grid stops the gravity steps in Update and makes GetSlot return null.
            _slots = null;
            allSlots.Clear();
            allSlotsForChip.Clear();
            allChips.Clear();
            allBerries.Clear();
            allBombs.Clear();
            allRainbows.Clear();
            allJuices.Clear();
            allNuts.Clear();
            allShovels.Clear();
            allBubbles.Clear();
            _cache.Clear();
        }

        public Slot GetRandomSlot(List<Slot> except, Func<Slot, bool> filter)
        {
            // Every call scans all slots. A pick is uniform among the slots that pass the filter
            // and are not in except, and null when none do.
            var slots = allSlots.FindAll(s => filter(s) && (except == null || !except.Contains(s)));
            return slots.Count > 0 ? slots[UnityEngine.Random.Range(0, slots.Count)] : null;
        }

        /// <summary>Up to count different slots that pass the filter, picked at random.</summary>
        public List<Slot> GetRandomSlots(Func<Slot, bool> filter, int count)
        {
            var result = new List<Slot>();
            Slot slot;
            // Passing the result as except keeps picks distinct, so with count 5 and only 3 slots
            // passing, 3 are returned.
            while (result.Count < count && (slot = GetRandomSlot(result, filter)) != null)
                result.Add(slot);
            return result;
        }

        private IEnumerable<Slot> SlotsAround(Slot slot)
        {
            // The order runs column by column from x-1 to x+1, each column from y-1 upward, so
            // GetSlotAround tries the lower-left slot first.
            for (int dx = -1; dx <= 1; dx++)
                for (int dy = -1; dy <= 1; dy++)
                {
                    var s = GetSlot(slot.x + dx, slot.y + dy);
                    if ((dx != 0 || dy != 0) && s)
                        yield return s;
                }
        }

        /// <summary>The first of the eight slots around that passes the filter, or null.</summary>
        public Slot GetSlotAround(Slot slot, Func<Slot, bool> filter)
        {
            foreach (var s in SlotsAround(slot))
                if (filter(s))
                    return s;
            return null;
        }

        public void ApplySlotsAround(Slot slot, Action<Slot> action)
        {
            foreach (var s in SlotsAround(slot))
                action(s);
        }

        /// <summary>Whether one of the four slots beside passes the filter.</summary>
        public bool IsAnyNearSlot(Slot slot, Predicate<Slot> filter)
        {
            foreach (var side in Utils.straightSides)
                if (slot[side] && filter(slot[side]))
                    return true;
            return false;
        }

        /// <summary>The slots at the offsets of the map around x, y; off-board offsets are left out.</summary>
        public List<Slot> GetSlotsForMap(int x, int y, int[,] map)
        {
            var result = new List<Slot>();
            // Each map row is an offset pair dx, dy, so rows 0,1 and 1,0 give the slots above and
            // to the right of x, y.
            for (int i = 0; i < map.GetLength(0); i++)
            {
                var s = GetSlot(x + map[i, 0], y + map[i, 1]);
                if (s)
                    result.Add(s);
            }
            return result;
        }

        /// <summary>A chip made from its view, placed at pos; the caller binds it to a slot.</summary>
        internal Chip NewChip(string view, int id, Vector3 pos)
        {
            // The chip comes from the pool, is reparented to this object so that ClearField
            // destroys it, and is named after its view and id.
            var chip = MonoSingleton<PoolManager>.Instance.GetChip(view).GetChip();
            chip.id = id;
            chip.transform.SetParent(transform, false);
            chip.transform.position = pos;
            chip.name = view + " " + id;
            return chip;
        }

        public Chip GetNewBerry(int x, int y, Vector3 pos, int id)
        {
            var chip = NewChip("Berry", id, pos);
            var berry = chip.GetComponent<Berry>();
            // An id outside the sprite list leaves the prefab's sprite as it is.
            if (id >= 0 && id < berry.sprites.Length)
                berry.Sr.sprite = berry.sprites[id];
            return chip;
        }

        public Chip GetNewNut(int x, int y, Vector3 pos)
        {
            return NewChip("Nut", (int)ChipSet.ChipId.ChipIdXmas_Nut, pos);
        }

        public Chip GetNewJuice(int x, int y, Vector3 pos)
        {
            return NewChip("Juice", (int)CollectItemId.Jam, pos);
        }

        public Chip GetNewShovel(int x, int y, Vector3 pos)
        {
            return NewChip("Shovel", 7, pos);
        }

        /// <summary>A lizard born in the slot at x, y, in place of its chip.</summary>
        public Chip GetNewLizard(int x, int y, Vector3 pos, int color)
        {
            var slot = GetSlot(x, y);
            var chip = NewChip("Lizard", color, pos);
            // The chip already in the slot is hidden, then the lizard takes its place.
            if (slot.GetChip())
                slot.GetChip().HideChip();
            slot.SetChip(chip);
            return chip;
        }

        public Bubble GetNewBubble(int x, int y, Vector3 pos)
        {
            return NewChip("Bubble", -1, pos).GetComponent<Bubble>();
        }

        /// <summary>A bomb; its id is 21 + its radius.</summary>
        public Chip GetNewBombByRadius(int x, int y, Vector3 pos, int id)
        {
            var chip = NewChip("Bomb", id, pos);
            // The radius is the id minus 21, so id 23 gives radius 2; the id itself stays on the
            // chip.
            chip.GetComponent<Bomb>().Radius = id - 21;
            return chip;
        }

        public Chip GetNewRainbow(int x, int y, Vector3 pos, int id)
        {
            return NewChip("Rainbow", id, pos);
        }

        /// <summary>
        /// Whether the chips of two neighbouring slots may swap: both there, free to swap and not being
        /// destroyed, no wall between and neither slot locked. A swap of specials needs no match.
        /// </summary>
        public bool CanMakeSwap(int x1, int y1, int x2, int y2, bool powerup)
        {
            var a = GetSlot(x1, y1);
            var b = GetSlot(x2, y2);
            // Only four-way neighbours qualify: |dx|+|dy| must be 1, so (2,3) with (3,3) passes
            // and (2,3) with (3,4) does not.
            if (!a || !b || Mathf.Abs(x1 - x2) + Mathf.Abs(y1 - y2) != 1)
                return false;
            // A horizontal pair reads the right wall of the left cell and a vertical pair the top
            // wall of the lower cell, so (2,3) with (3,3) reads wallsV[2,3] and (2,3) with (2,4)
            // reads wallsH[2,3].
            if (x1 != x2 ? field.wallsV[Mathf.Min(x1, x2), y1] : field.wallsH[x1, Mathf.Min(y1, y2)])
                return false;
            foreach (var s in new[] { a, b })
            {
                var chip = s.GetChip();
                // Both chips must exist and be idle, and both slots must be unlocked with no chip
                // awaited.
                if (!chip || chip.lockSwap || chip.destroing || chip.move || chip.swapping || s.waitChip || IsSlotLocked(s))
                    return false;
            }
            return true;
        }

        /// <summary>Whether the chip of the slot can be moved: it may swap with one of its neighbours.</summary>
        public bool IsChipFree(Slot slot, bool forShuffle)
        {
            // The chip counts as free when a swap with any neighbour on the straight sides would
            // be allowed.
            foreach (var side in Utils.straightSides)
                if (slot[side] && CanMakeSwap(slot.x, slot.y, slot[side].x, slot[side].y, true))
                    return true;
            return false;
        }

        /// <summary>Whether a rainbow here has a partner to fire at: a neighbour it may swap with that holds a coloured chip.</summary>
        public bool IsRainbowCanSwap(Slot slot)
        {
            // A neighbour qualifies when the swap is allowed and its chip has an id of 0 or more
            // and is not a bonus.
            foreach (var side in Utils.straightSides)
                if (slot[side] && CanMakeSwap(slot.x, slot.y, slot[side].x, slot[side].y, true) && slot[side].GetChip().id >= 0 && !slot[side].GetChip().bonus)
                    return true;
            return false;
        }
        public bool IsSlotLocked(Slot slot, bool withoutTransporters = false)
        {
            // SessionAssistant decides the lock, and withoutTransporters is passed on unchanged.
            return MonoSingleton<SessionAssistant>.Instance.IsSlotLocked(slot, withoutTransporters);
        }
        /// <summary>Whether a new chip may be put in the slot in place of its chip.</summary>
        public bool CanSetChip(Slot slot, bool onlyBerries = false, bool forRainbow = false)
        {
            return CanReplaceChip(slot, onlyBerries, forRainbow);
        }

        /// <summary>
        /// Whether the slot's chip may be replaced: there is a plain chip, not locked or being destroyed, in an
        /// unlocked slot; onlyBerries asks for a fruit, forRainbow keeps the rainbow's own id free.
        /// </summary>
        public bool CanReplaceChip(Slot slot, bool onlyBerries, bool forRainbow)
        {
            var chip = slot ? slot.GetChip() : null;
            // Only a chip with no power-up, not locked against replacement and not being destroyed
            // or moving, in an unlocked slot with no awaited chip, can be replaced; onlyBerries
            // also requires chipType Berry.
            return chip && !chip.lockReplace && !chip.destroing && !chip.move && chip.powerup == Chip.PowerupType.None
                   && !IsSlotLocked(slot) && !slot.waitChip && (!onlyBerries || chip.chipType == "Berry");
        }

        /// <summary>Puts a chain of the power on the slot at x, y, and a shell of the power on its chip.</summary>
        public void SetLockAndShell(Chip chip, int x, int y, int lockPower, int shellPower)
        {
            var slot = GetSlot(x, y);
            if (lockPower > 0)
            {
                var chain = NewItem<Lock>("Lock", slot);
                chain.slot = slot;
                chain.power = lockPower;
                // field.lockchip records the chain power of the cell.
                field.lockchip[x, y] = lockPower;
                slot.SetLock(chain);
                chain.Initialize();
            }
            if (shellPower > 0)
            {
                var shell = NewItem<Shell>("Shell", slot);
                shell.SetPower(shellPower);
                shell.SetChip(chip);
                // A shell power needs a chip in the slot, since the shell is attached to that
                // chip.
                chip.shell = shell;
            }
        }

        public Slot GetRandomSlotToReplaceChip()
        {
            // Only replaceable berries are picked, and null comes back when there are none.
            return GetRandomSlot(null, s => CanReplaceChip(s, true, false));
        }

        /// <summary>A random slot that passes the filter gets a bomb of the level (1 to 5, radius 0 to 4) in place of its chip.</summary>
        public void ReplaceRandomChipToPowerup(int level, Predicate<Slot> filter)
        {
            var slot = GetRandomSlot(null, s => filter(s));
            if (slot)
                ReplaceChip(slot, GetNewBombByRadius(slot.x, slot.y, slot.transform.position, 20 + level));
        }

        public void ReplaceRandomChipToRainbow(Predicate<Slot> filter)
        {
            var slot = GetRandomSlot(null, s => filter(s));
            if (slot)
                ReplaceChip(slot, GetNewRainbow(slot.x, slot.y, slot.transform.position, 0));
        }

        private static void ReplaceChip(Slot slot, Chip chip)
        {
            // The chip already there is hidden before the new one is set, and an empty slot simply
            // takes the new chip.
            if (slot.GetChip())
                slot.GetChip().HideChip();
            slot.SetChip(chip);
        }

        /// <summary>After the delay, the chip at x, y turns into a bomb of the level.</summary>
        public void AddPowerupWithDelay(int x, int y, int level, float delay = 0f)
        {
            StartCoroutine(AddPowerupRoutine(x, y, level, delay));
        }

        private System.Collections.IEnumerator AddPowerupRoutine(int x, int y, int level, float delay)
        {
            // The slot is fetched and checked only after the wait, since the board may have
            // changed; a missing slot fails CanReplaceChip and nothing is made.
            yield return new WaitForSeconds(delay);
            var slot = GetSlot(x, y);
            if (CanReplaceChip(slot, false, false))
                ReplaceChip(slot, GetNewBombByRadius(x, y, slot.transform.position, 20 + level));
        }
    }
}
