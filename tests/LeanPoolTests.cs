/*
 * Pins the LeanPool behaviour that the example relies on. init makes inactive copies under a
 * parent, retrieve activates items and hands them out in turn, and giveup deactivates one. A full
 * pool hands out again the item retrieved longest ago, or returns null when init's last argument
 * is false.
 */
using DentedPixel;
using UnityEngine;
using Xunit;

public class LeanPoolTests
{
    [Fact]
    public void InitMakesInactiveCopiesThatRetrieveHandsOutRoundRobinAndGiveupReturns()
    {
        var parent = new GameObject("Parent").transform;
        var pool = new LeanPool();
        GameObject[] items = pool.init(new GameObject("Bullet"), 3, parent);

        // Every copy starts inactive and under the given parent.
        Assert.All(items, go => Assert.False(go.activeSelf || go.transform.parent != parent));
        Assert.Same(items[0], pool.retrieve());
        Assert.Same(items[1], pool.retrieve());
        pool.giveup(items[0]);
        Assert.False(items[0].activeSelf);
        // giveup does not move items[0] forward: retrieve goes on to items[2] and only then wraps
        // to items[0].
        Assert.Same(items[2], pool.retrieve());
        Assert.Same(items[0], pool.retrieve());
        Assert.True(items[0].activeSelf);
    }

    [Fact]
    public void FullPoolHandsOutTheOldestAgainOrNullWithoutQueue()
    {
        GameObject[] items = { new GameObject("A"), new GameObject("B"), new GameObject("C") };
        items[1].SetActive(false);
        var pool = new LeanPool();
        pool.init(items);

        // B is the only inactive item. Once it is active the pool is full, and B, the earliest
        // retrieved, is handed out again.
        Assert.Same(items[1], pool.retrieve());
        Assert.Same(items[1], pool.retrieve());

        var allActive = new LeanPool();
        allActive.init(new[] { items[0] });
        // An item that is already active when passed in counts as in use, so this pool has nothing
        // to give.
        Assert.Null(allActive.retrieve());

        var noQueue = new LeanPool();
        // false as the last argument turns off reuse, so the second call on the one-item pool
        // returns null.
        noQueue.init(new GameObject("Bullet"), 1, null, false);
        Assert.NotNull(noQueue.retrieve());
        Assert.Null(noQueue.retrieve());
    }
}
