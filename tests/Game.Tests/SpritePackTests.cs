/*
 * Writes a sprite pack file in the layout SpriteGroup2 reads and points Resources at it. It then
 * checks that SpriteBuilder places every sprite inside 2048-pixel atlases without overlap. Each
 * sprite is filled with one colour whose first byte is 10 plus its index, so a pixel read back
 * shows which sprite it came from.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

public class SpritePackTests : EngineTest
{
    /// <summary>
    /// b and d cannot share an atlas: side by side they need 2500 pixels of width, and stacked they
    /// need 2100 of height, both over 2048.
    /// </summary>
    static readonly (string name, int w, int h)[] sprites = { ("a", 300, 200), ("b", 1000, 900), ("c", 64, 64), ("d", 1500, 1200), ("e", 700, 700) };

    // The layout SpriteGroup2 reads: version, count, then per sprite its name, size, byte count and offset; then the pixels.
    static byte[] PackFile()
    {
        var head = new MemoryStream(); var w = new BinaryWriter(head);
        // Each one-letter name takes 15 header bytes, so five sprites plus the two 4-byte ints
        // make 8 + 75 = 83 bytes, where the first pixels start.
        int headerSize = 8 + sprites.Sum(s => 2 + s.name.Length + 2 + 2 + 4 + 4);
        w.Write(1); w.Write(sprites.Length);
        int offset = headerSize;
        foreach (var s in sprites)
        {
            w.Write((short)s.name.Length); w.Write(Encoding.ASCII.GetBytes(s.name));
            w.Write((short)s.w); w.Write((short)s.h); w.Write(s.w * s.h * 4); w.Write(offset);
            // The pixel blocks follow each other without gaps: a takes 300 × 200 × 4 = 240000
            // bytes, so b starts at 240083.
            offset += s.w * s.h * 4;
        }
        for (int i = 0; i < sprites.Length; i++)
            for (int p = 0; p < sprites[i].w * sprites[i].h; p++) w.Write(new byte[] { (byte)(10 + i), 20, 30, 255 });
        return head.ToArray();
    }

    static IEnumerable<T> Items<T>(ListOf<T> l) where T : class { for (int i = 0; i < l.Count; i++) yield return l[i]; }

    [Fact]
    public void SpritesFromThePackFileArePackedIntoAtlasesWithoutOverlap()
    {
        var res = Path.Combine(dataPath, "res");
        Directory.CreateDirectory(Path.Combine(res, "sprites"));
        File.WriteAllBytes(Path.Combine(res, "sprites", "all.bytes"), PackFile());
        string old = Resources.folder; Resources.folder = res;
        try
        {
            var group = new SpriteGroup2("");
            Assert.Equal(sprites.Length, group.count);
            Assert.Equal(1000, group["b"].width);
            Assert.Equal(900, group["b"].height);

            var builder = new SpriteBuilder(group);
            foreach (var s in sprites) builder.Fetch(s.name);
            builder.Build();

            var placed = Items(builder.atlases).SelectMany(a => Items(a.children).Select(n => (atlas: a, node: n))).ToList();
            Assert.Equal(sprites.Length, placed.Count);
            foreach (var (a, n) in placed)
            {
                Assert.True(n.rect.left >= 0 && n.rect.top >= 0 && n.rect.right <= 2048 && n.rect.bottom <= 2048);
                Assert.True(n.rect.width >= n.image.width && n.rect.height >= n.image.height);
            }
            // The strict comparisons let rects share an edge, and nodes in different atlases are
            // never compared.
            foreach (var p in placed)
                foreach (var q in placed)
                    if (p.node != q.node && p.atlas == q.atlas)
                        Assert.False(p.node.rect.left < q.node.rect.right && q.node.rect.left < p.node.rect.right
                                  && p.node.rect.top < q.node.rect.bottom && q.node.rect.top < p.node.rect.bottom);

            var d = group["d"];
            // The texture is indexed row by row with the atlas width as stride. d is sprite 3,
            // written as 13, 20, 30, 255, and reads back with its first and third bytes swapped.
            Color32 px = d.atlas.texture.GetPixels32()[d.node.rect.left + d.node.rect.top * d.atlas.rect.width];
            Assert.Equal(new Color32(30, 20, 13, 255), px);
            Assert.Equal(new Rect(d.node.rect.left, d.node.rect.top, d.node.rect.width, d.node.rect.height), d.GetSprite().rect);
        }
        finally { Resources.folder = old; }
    }
}
