/*
 * Tests the order flow from both ends. In the running game, a "NewOrder" press creates an order,
 * items come from per-type spawners and are touched into the order zone, and the tests check the
 * raised events and the upload rows in `rows`. OrderHead is also tested on its own, without the
 * engine. ItemSpawner is checked for its spawn timing and for how it picks a spawn location.
 * Deliver is the shared driver: after each touch it steps one frame, then it steps five more so
 * uploads can arrive before it reads the rows.
 */
using System.Collections.Generic;
using ItemOrderSystem;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

public class OrderTests : EngineTest
{
    /// <summary>
    /// Waits one frame after the press so the zone has its new order before it is read. Pressing
    /// again replaces the zone's order, and the upload test depends on that replacement sending the
    /// old order.
    /// </summary>
    static OrderHead NewOrder()
    {
        EngineHost.Press("NewOrder");
        Frames(1);
        return GameObject.Find("OrderZone").GetComponent<OrderZone>().order;
    }

    /// <summary>
    /// The returned list holds every order-entry insert captured so far, not only those caused by
    /// this call. With a count of zero it only waits and reads, which lets a test see uploads
    /// triggered by a NewOrder press.
    /// </summary>
    List<string> Deliver(OrderItemType type, int count)
    {
        for (int i = 0; i < count; i++)
        {
            GameObject item = GameObject.Find("Spawner" + type).GetComponent<ItemSpawner>().SpawnItem();
            EngineHost.Touch(GameObject.Find("OrderZone"), item);
            Frames(1);
        }
        Frames(5);
        return rows.FindAll(r => r.StartsWith("service_orderjob_entry_insert"));
    }

    [Fact]
    public void DeliveredOrderItemsCompleteTheOrderAndUploadIt()
    {
        PlayToLevel();
        OrderHead order = NewOrder();
        List<string> seen = new List<string>();
        UnityAction wrong = () => seen.Add("wrong");
        UnityAction done = () => seen.Add("done");
        GenericEventManager.StartListening("NonOrderItemReceived", wrong);
        GenericEventManager.StartListening("OrderCompleted", done);
        OrderLine first = order.orderLines[0];
        OrderLine last = order.orderLines[order.orderLines.Count - 1];
        // One item more than the line asks for: the extra item is refused and raises
        // NonOrderItemReceived, so "wrong" is recorded before "done".
        Deliver(first.itemType, first.orderQuantity + 1);
        List<string> saved = Deliver(last.itemType, last.orderQuantity);
        GenericEventManager.StopListening("NonOrderItemReceived", wrong);
        GenericEventManager.StopListening("OrderCompleted", done);

        Assert.Equal(2, order.orderLines.Count);
        Assert.Equal(new List<string> { "wrong", "done" }, seen);
        Assert.Single(saved);
        // items_completed is the sum of both lines' quantities, so the refused extra item is not
        // counted.
        Assert.Contains("\"completed\":1,\"items_completed\":" + (first.orderQuantity + last.orderQuantity) + "}", saved[0]);
    }

    [Fact]
    public void OrderIsUploadedAtMostOnceAndNeverWithoutDeliveredItems()
    {
        PlayToLevel();
        NewOrder();
        OrderHead order = NewOrder();
        // An order replaced before anything was delivered produces no upload row.
        Assert.Empty(Deliver(order.orderLines[0].itemType, 0));

        // A quantity above one makes sure a single item leaves the order incomplete, so the next
        // upload reads completed 0 with one item.
        Assert.True(order.orderLines[0].orderQuantity > 1);
        Deliver(order.orderLines[0].itemType, 1);
        order = NewOrder();
        List<string> saved = Deliver(order.orderLines[0].itemType, 0);
        Assert.Single(saved);
        Assert.Contains("\"completed\":0,\"items_completed\":1}", saved[0]);

        foreach (OrderLine line in order.orderLines)
        {
            Deliver(line.itemType, line.orderQuantity);
        }
        NewOrder();
        saved = Deliver(order.orderLines[0].itemType, 0);
        // Completing the order and then replacing it adds exactly one row, so a finished order is
        // not uploaded a second time.
        Assert.Equal(2, saved.Count);
        Assert.Contains("\"completed\":1", saved[1]);
    }

    [Fact]
    public void CompleteLinesRejectExtraItemsAndDuplicateTypesFillInOrder()
    {
        OrderHead order = new OrderHead();
        // An order with no lines counts as complete.
        Assert.True(order.CheckOrderComplete());
        order.AddOrderLine(new OrderLine(OrderItemType.A, 2));
        order.AddOrderLine(new OrderLine(OrderItemType.A, 1));
        order.AddOrderLine(new OrderLine(OrderItemType.B, 1));

        Assert.False(order.TryAddDeliveryItem(OrderItemType.C));
        Assert.True(order.TryAddDeliveryItem(OrderItemType.A));
        // The first A fills the first A line (2 becomes 1) and leaves the second A line at 1, so
        // lines of the same type fill in list order.
        Assert.Equal(1, order.orderLines[0].remainingQuantity);
        Assert.Equal(1, order.orderLines[1].remainingQuantity);
        Assert.True(order.TryAddDeliveryItem(OrderItemType.A));
        Assert.True(order.TryAddDeliveryItem(OrderItemType.A));
        // Both A lines are full after three A items, so a fourth A is refused even though it
        // matches the order.
        Assert.False(order.TryAddDeliveryItem(OrderItemType.A));
        Assert.Equal(3, order.GetCompletedItemsCount());
        Assert.False(order.CheckOrderComplete());
        Assert.True(order.TryAddDeliveryItem(OrderItemType.B));
        Assert.True(order.CheckOrderComplete());
        Assert.Equal(4, order.GetCompletedItemsCount());
    }

    [Fact]
    public void SpawnersDropAnItemAtTheirLocationEveryInterval()
    {
        LoadGame();
        // No item exists at frame 240, but four exist by frame 260, so the first drop falls
        // between those two frames.
        Frames(240);
        Assert.Empty(Object.FindObjectsOfType<OrderItem>());
        Frames(20);
        OrderItem[] items = Object.FindObjectsOfType<OrderItem>();
        Assert.Equal(4, items.Length);
        Assert.Equal(GameObject.Find("LocationA").transform.position, GameObject.Find("ItemA(Clone)").transform.position);
        Frames(250);
        // Another 250 frames bring a second drop from each source, giving 8 in total.
        Assert.Equal(8, Object.FindObjectsOfType<OrderItem>().Length);
    }

    [Fact]
    public void SpawnLocationIsFirstEmptyOneOrRoundRobinFromIndexOne()
    {
        // A hand-built spawner with three trigger locations at x = 0, 1 and 2. Touching a location
        // with the box collider marks it as occupied.
        GameObject item = Make("Item");
        EngineHost.MarkPrefab(item);
        GameObject box = Make("Box");
        Add<Collider>(box);
        List<SpawnLocation> places = new List<SpawnLocation>();
        for (int i = 0; i < 3; i++)
        {
            GameObject place = Make("Place" + i);
            place.transform.position = new Vector3(i, 0f, 0f);
            Add<Collider>(place, c => c.isTrigger = true);
            places.Add(Add<SpawnLocation>(place));
        }
        ItemSpawner spawner = Add<ItemSpawner>(Make("Spawner"), s =>
        {
            s.itemPrefab = item;
            s.spawnLocations = places;
        });
        Frames(11);
        EngineHost.Touch(places[0].gameObject, box);
        Frames(1);
        // With location 0 occupied, the first empty location, index 1, is chosen.
        Assert.Same(places[1], spawner.GetNextSpawnLocation());
        EngineHost.Touch(places[1].gameObject, box);
        EngineHost.Touch(places[2].gameObject, box);
        Frames(1);
        // When all locations are occupied, SpawnItem returns null instead of spawning anywhere.
        Assert.Null(spawner.SpawnItem());
        Frames(11);
        // Eleven frames later the item lands at x = 0, so location 0 counts as empty again.
        Assert.Equal(new Vector3(0f, 0f, 0f), spawner.SpawnItem().transform.position);

        spawner.spawnAtEmptyLocationsOnly = false;
        EngineHost.Touch(places[1].gameObject, box);
        Frames(1);
        // With empty-only placement off, the spawner cycles 1, 2, 0 and ignores occupancy,
        // starting at index 1.
        Assert.Same(places[1], spawner.GetNextSpawnLocation());
        Assert.Same(places[2], spawner.GetNextSpawnLocation());
        Assert.Same(places[0], spawner.GetNextSpawnLocation());
    }
}
