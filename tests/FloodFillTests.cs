/*
 * Runs the fill three times on one shared pixel array and checks every pixel after each: red on
 * the left, then blue on the right, then red again on the left, which the test expects to turn
 * that region white.
 */
using System.Collections;
using UnityEngine;
using Xunit;

// The workshop's flood fill, in-process on a small picture: a black frame, a black line at x = 6,
// white on its left and clear on its right.
public class FloodFillTests
{
    const int W = 12, H = 10;
    static readonly Color32 Black = new Color32(0, 0, 0, 255), White = new Color32(255, 255, 255, 255), Clear = new Color32(0, 0, 0, 0);

    static Color32 Drawn(int x, int y) => x == 0 || y == 0 || x == W - 1 || y == H - 1 || x == 6 ? Black : x < 6 ? White : Clear;

    static void Fill(NewWorkerController worker, Texture2D picture, Color32[] pixels, int x, int y, Color color)
    {
        IEnumerator fill = worker.RevisedQueueFloodFillCoroutine(picture, x, y, color, false, pixels, W, H);
        // Steps the coroutine to its end right here, ignoring what it yields, so no host frames or
        // waits are needed.
        while (fill.MoveNext()) { }
    }

    static void AssertRegions(Color32[] pixels, Color32 left, Color32 right)
    {
        for (int y = 0; y < H; y++)
            for (int x = 0; x < W; x++)
            {
                // Only the black lines keep Black; Clear has alpha 0 and White red 255, so neither
                // matches. For example (6, 3) must stay Black, while (8, 3) must have the right
                // region's colour.
                Color32 want = Drawn(x, y).a == 255 && Drawn(x, y).r == 0 ? Black : x < 6 ? left : right;
                Assert.Equal(want, pixels[x + y * W]);
            }
    }

    [Fact]
    public void AFillStaysInsideTheLinesAndTheSameColourTwiceGivesWhite()
    {
        GameObject holder = new GameObject();
        holder.SetActive(false);
        NewWorkerController worker = holder.AddComponent<NewWorkerController>();
        Texture2D picture = new Texture2D(W, H);
        Color32[] pixels = new Color32[W * H];
        for (int i = 0; i < pixels.Length; i++) pixels[i] = Drawn(i % W, i / W);
        Color32 red = new Color32(255, 0, 0, 255), blue = new Color32(0, 0, 255, 255);

        Fill(worker, picture, pixels, 3, 4, (Color)red);
        AssertRegions(pixels, red, Clear);
        // The texture must end with the same pixels as the array, so the fill writes its result
        // into it too.
        Assert.Equal(pixels, picture.GetPixels32());

        Fill(worker, picture, pixels, 9, 2, (Color)blue);
        AssertRegions(pixels, red, blue);

        // Red again on the red region: the left side is expected to turn White.
        Fill(worker, picture, pixels, 2, 7, (Color)red);
        AssertRegions(pixels, White, blue);
    }
}
