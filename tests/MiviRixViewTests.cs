/*
 * Tests for a tiered dependency view, generated meshes for an arrow, quad line, speech bubble and
 * leaves, a canvas arrow with its shadow, and UV layout PNG export. Each test builds its objects
 * through Mivi, runs frames with StandIn.Frame or sends messages, then checks layout anchors, mesh
 * vertices or written pixels. The Hierarchy helper sets up the view's templates and lists before
 * calling Visualise. Cells and Mid let the checks use each label's normalised anchor rectangle.
 * Png reads the exported images back without an imaging library.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MiviRixViewTests : StandInTest
{
    /// <summary>
    /// Test graph node: a label and the nodes it needs.
    /// </summary>
    class Node
    {
        public string name;
        public List<Node> deps = new List<Node>();
    }

    /// <summary>
    /// Builds a TierHierarchy with item and line templates and visualises the given nodes. With
    /// stepping on, the view shows nothing until it receives DebugStep messages.
    /// </summary>
    TierHierarchy Hierarchy(bool stepping, params Node[] nodes)
    {
        var canvas = Mivi.Go("canvas", null, true);
        var view = Mivi.Add<TierHierarchy>(canvas, "view");
        (view.instantiatedNodes, view.lineCloneList) = (new List<TierHierarchyItem>(), new List<CanvasLineDrawer>());
        view.editorDebugStepping = stepping;
        view.itemTemplate = Mivi.Add<TierHierarchyItem>(view.gameObject, "item");
        view.itemTemplate.text = Mivi.Add<Text>(view.itemTemplate.gameObject);
        view.itemTemplate.image = view.itemTemplate.gameObject.AddComponent<Image>();
        view.lineTemplate = Mivi.Add<CanvasLineDrawer>(view.gameObject, "line");
        view.lineTemplate.gameObject.AddComponent<CanvasRenderer>();
        canvas.SetActive(true);
        // Only the non-stepping view gets a frame before Visualise. The stepping view is driven
        // only by DebugStep.
        if (!stepping) StandIn.Frame();
        // Children come from deps and labels from name. "A" is coloured red and every other node
        // blue.
        view.Visualise(new TierHierarchyQueryData<Node>(nodes.ToList(), n => n.deps, n => n.name,
            n => n.name == "A" ? Color.red : Color.blue, null, null));
        return view;
    }

    /// <summary>
    /// Maps each label to its cell rect. Two nodes with the same name would make ToDictionary
    /// throw.
    /// </summary>
    static Dictionary<string, RectTransform> Cells(TierHierarchy view) => view.instantiatedNodes.ToDictionary(n => n.text.text, n => n.rectTrasform);

    /// <summary>
    /// Centre of a cell in the view's 0..1 anchor space.
    /// </summary>
    static Vector2 Mid(RectTransform r) => (r.anchorMin + r.anchorMax) * 0.5f;

    [Fact]
    public void TierHierarchyLaysDependentItemsOnTiersWithLinesBetweenTheirCells()
    {
        var (c, e) = (new Node { name = "C" }, new Node { name = "E" });
        var b = new Node { name = "B", deps = { c, e } };
        var view = Hierarchy(false, new Node { name = "A", deps = { b } }, b, c, e);
        var cells = Cells(view);
        // Three tiers split the height into thirds: leaves C and E at the bottom, B above them,
        // and A on top.
        Assert.Equal(new[] { 0f, 1 / 3f, 2 / 3f }, new[] { "C", "B", "A" }.Select(n => cells[n].anchorMin.y));
        // The bottom tier holds C and E, so each is half wide. E is second, so it spans x 0.5..1
        // (centre 0.75) and y 0..1/3 (centre 1/6).
        Assert.Equal(new Vector2(0.75f, 1 / 6f), Mid(cells["E"]));
        Assert.Equal(Color.red, cells["A"].GetComponent<Image>().color);
        // Lines are named from needing node to needed node, bottom tier first.
        Assert.Equal(new[] { "line: B -> C", "line: B -> E", "line: A -> B" }, view.lineCloneList.Select(l => l.name));
        StandIn.Frame();
        // Each line runs from the needing cell's centre to the needed one's, in the 100-unit view.
        foreach (var line in view.lineCloneList)
        {
            var ends = line.name.Substring("line: ".Length).Split(" -> ");
            var v = line.canvasRenderer.mesh.vertices;
            // Subtracts the midpoint of vertices 0 and 1 from the midpoint of vertices 2 and 3,
            // giving the drawn line's direction and length.
            var drawn = (v[2] + v[3]) * 0.5f - (v[0] + v[1]) * 0.5f;
            var between = ((Vector3)Mid(cells[ends[1]]) - Mid(cells[ends[0]])) * 100;
            Assert.True((drawn - between).magnitude < 0.01f, line.name + ": " + drawn + " vs " + between);
        }
    }

    [Fact]
    public void TierHierarchyStepsAndPromotesItemsNeededTwoTiersAbove()
    {
        var (c, d) = (new Node { name = "C" }, new Node { name = "D" });
        var b = new Node { name = "B", deps = { c } };
        // D is needed only by A, so it should rise from the bottom tier to the one just below A.
        var view = Hierarchy(true, new Node { name = "A", deps = { b, d } }, b, c, d);
        // The first four steps create no items.
        for (int i = 0; i < 4; i++) view.SendMessage("DebugStep");
        Assert.Empty(view.instantiatedNodes);
        view.SendMessage("DebugStep");
        var cells = Cells(view);
        // The fifth step creates every item and 3 lines: A->B, A->D and B->C.
        Assert.Equal((5, 3), (view.currentStep, view.lineCloneList.Count));
        Assert.Equal(new[] { 0f, 1 / 3f, 1 / 3f, 2 / 3f }, new[] { "C", "B", "D", "A" }.Select(n => cells[n].anchorMin.y));
        // D shares the middle tier with B and takes its right half.
        Assert.Equal((0.5f, 1f), (cells["D"].anchorMin.x, cells["D"].anchorMax.x));
    }

    [Fact]
    public void ArrowQuadLineAndSpeechBubbleBuildTheirMeshes()
    {
        var go = Mivi.Go("arrow");
        var arrow = go.AddComponent<Arrow>();
        arrow.meshFilter = go.AddComponent<MeshFilter>();
        arrow.arrowData = new ArrowData { arrowWidth = 1 };
        arrow.endPoint = Mivi.Go("tip", go.transform).transform;
        arrow.endPoint.localPosition = new Vector3(0, 0, 2);
        var bubble = Mivi.Add<SpeechBubble>(go);
        bubble.meshFilter = bubble.gameObject.AddComponent<MeshFilter>();
        bubble.tiiTarget = Mivi.Go("speaker", bubble.transform).transform;
        bubble.tiiTarget.localPosition = new Vector3(2, -2, 5);
        go.AddComponent<QuadLine>();
        go.SetActive(true);
        StandIn.Frame();
        // With arrowWidth 1 the arrow mesh is the end point plus points one unit left and right of
        // the origin.
        Assert.Equal(new[] { Vector3.left, new Vector3(0, 0, 2), Vector3.zero, Vector3.right }, arrow.meshFilter.mesh.vertices);
        var arrowMesh = arrow.meshFilter.mesh;
        arrow.endPoint.localPosition = new Vector3(0, 0, 3);
        StandIn.Frame();
        Assert.Equal(new Vector3(0, 0, 3), arrow.meshFilter.mesh.vertices[1]);
        // Each frame's new mesh replaces the last one, which is destroyed.
        Assert.False((bool)arrowMesh);
        // QuadLine builds its own object named "generated mesh" whose mesh has a single 4-vertex
        // quad.
        Assert.Equal(4, GameObject.Find("generated mesh").GetComponent<MeshFilter>().mesh.vertices.Length);
        var line = QuadLine.GetQuadLine(Vector3.zero, Vector3.forward, 1, Vector3.up);
        QuadLine.ContinueQuadLine(line, Vector3.forward, Vector3.forward * 2, 1, Vector3.up);
        // A continued line reuses the previous segment's last vertex pair as its new first pair.
        Assert.Equal(line.verts.GetRange(2, 2), line.verts.GetRange(4, 2));

        var mesh = bubble.meshFilter.mesh;
        // The bubble mesh has two 21-vertex halves, checked separately below.
        Assert.Equal(42, mesh.vertices.Length);
        Assert.Contains(new Vector3(2, -2, 1), mesh.vertices.Take(21));
        Assert.Contains(new Vector3(2.4f, -2.4f, 0), mesh.vertices.Skip(21));
        StandIn.Frame();
        // With nothing changed, the next frame keeps the same mesh.
        Assert.Same(mesh, bubble.meshFilter.mesh);
        bubble.insideColor = Color.red;
        StandIn.Frame();
        Assert.Equal(Color.red, bubble.meshFilter.mesh.colors[0]);
        // Changing insideColor rebuilds the mesh and destroys the old one.
        Assert.False((bool)mesh);
    }

    [Fact]
    public void LeafsAndCanvasArrowWithShadow()
    {
        var leafs = Mivi.Go("tree").AddComponent<Leafs>();
        var filter = leafs.gameObject.AddComponent<MeshFilter>();
        filter.mesh = new Mesh { vertices = new[] { new Vector3(1, 1, 0), new Vector3(0, 2, 2) } };
        leafs.leafDirectionChange = AnimationCurve.EaseInOut(0, 1, 1, 1);
        leafs.randomDistance = false;
        leafs.gameObject.SetActive(true);
        StandIn.Frame();
        // Two source vertices give 8 vertices, four per leaf. colors[4] is the first vertex of the
        // second leaf.
        Assert.Equal((8, new Vector3(1, 1, 0.08f), new Color(1, 0, 0, 0)), (filter.mesh.vertices.Length, filter.mesh.vertices[0], filter.mesh.colors[4]));
        leafs.mode = Leafs.LeafGeneratingModeType.Spherical;
        leafs.rows = 8;
        leafs.SendMessage("ReDraw");
        // One ring of 16 leaves a row, none left at the centre.
        Assert.Equal(16 * 8 * 4, filter.mesh.vertices.Length);
        Assert.DoesNotContain(Vector3.zero, filter.mesh.vertices);

        var canvas = Mivi.Go("canvas", null, true);
        var drawer = Mivi.Add<CanvasRendererArrowDrawer>(canvas, "arrow white");
        // Reset runs before the size and renderer are set, so the frame below uses the values
        // assigned after it.
        drawer.SendMessage("Reset");
        drawer.rectTransform.sizeDelta = new Vector2(100, 50);
        drawer.canvasRenderer = drawer.gameObject.AddComponent<CanvasRenderer>();
        drawer.gameObject.AddComponent<Animator>();
        (drawer.material, drawer.width, drawer.alpha) = (new Material((Shader)null), 5, 0.5f);
        drawer.shadowProperties = new ArrowShadowProperties { shadowMaterial = new Material((Shader)null), shadowAnimator = new RuntimeAnimatorController() };
        canvas.SetActive(true);
        StandIn.Frame();
        Assert.Equal((Vector3.zero, 0.5f), (drawer.canvasRenderer.mesh.vertices[1], drawer.canvasRenderer.material.color.a));
        // The renderer takes a copy, so the mesh built for it is destroyed.
        Assert.False((bool)drawer.canvasRenderer.mesh);
        drawer.SendMessage("CreateShadow");
        // CreateShadow adds the shadow as the canvas's second child.
        var shadow = canvas.transform.GetChild(1).GetComponent<CanvasRendererArrowDrawer>();
        StandIn.Frame();
        // The shadow takes double the width (5 to 10), a 1.2 scale multiplier and the shadow
        // material and animator.
        Assert.Equal(("arrow black", 10f, 1.2f, drawer.shadowProperties.shadowMaterial, drawer.shadowProperties.shadowAnimator),
            (shadow.name, shadow.width, shadow.scaleMultiplier, shadow.canvasRenderer.material, shadow.GetComponent<Animator>().runtimeAnimatorController));
    }

    /// <summary>Red byte of pixel (x, y from the bottom) of a 512x512 RGBA PNG whose rows all use filter 0.</summary>
    static Func<int, int, byte> Png(string path)
    {
        var (png, idat, raw) = (File.ReadAllBytes(path), new MemoryStream(), new MemoryStream());
        // After the 8-byte signature, each chunk has a 4-byte length, a 4-byte type, its data and
        // a 4-byte CRC, hence 12 + len. For example, a 13-byte header chunk at 8 puts the next
        // chunk at 33.
        for (int at = 8, len; at < png.Length; at += 12 + len)
        {
            len = png[at] << 24 | png[at + 1] << 16 | png[at + 2] << 8 | png[at + 3];
            // Image data may span several chunks. Their payloads are joined before decompressing.
            if (png[at + 4] == 'I' && png[at + 5] == 'D') idat.Write(png, at + 8, len);
        }
        idat.Position = 0;
        new ZLibStream(idat, CompressionMode.Decompress).CopyTo(raw);
        var px = raw.ToArray();
        // Each row is one filter byte plus 512 four-byte pixels, 2049 bytes in all. Rows are
        // stored top first, so y counts from 511 - y. The red byte of pixel x sits at 1 + 4x.
        return (x, y) => px[(511 - y) * 2049 + 1 + x * 4];
    }

    [Fact]
    public void UvLayoutExportWritesPngsShowingTheUvEdges()
    {
        var (dir, dataPath) = (Directory.CreateTempSubdirectory("uv").FullName, Application.dataPath);
        // The export is checked in dir, the parent of dataPath, which is pointed at a fresh Assets
        // folder.
        Application.dataPath = Directory.CreateDirectory(Path.Combine(dir, "Assets")).FullName;
        try
        {
            var go = Mivi.Go("model");
            go.AddComponent<MeshFilter>().sharedMesh = new Mesh
            {
                vertices = new Vector3[3],
                uv = new[] { new Vector2(0.1f, 0.1f), new Vector2(0.9f, 0.1f), new Vector2(0.1f, 0.9f) },
                triangles = new[] { 0, 1, 2 },
            };
            var export = go.AddComponent<ExportUvLayout>();
            go.SetActive(true);
            go.SendMessage("Export");
            // The bottom UV edge at v 0.1 falls on row 51 (0.1 × 512 = 51.2), and x 256 is its
            // midpoint.
            Assert.Equal(255, Png(Path.Combine(dir, "savedUvLayout.png"))(256, 51));
            export.debugVisualize = true;
            // With debugVisualize set, Export writes numbered images, read below as 0 and 2.
            go.SendMessage("Export");
            var (first, last) = (Png(Path.Combine(dir, "savedUvLayout0.png")), Png(Path.Combine(dir, "savedUvLayout2.png")));
            // The first image has the bottom edge but not the left edge at u 0.1. The last has the
            // left edge, and (300, 300) lies outside the triangle.
            Assert.Equal((255, 0, 255, 0), (first(256, 51), first(51, 256), last(51, 256), last(300, 300)));
            // The diagonal from (0.9, 0.1) to (0.1, 0.9) crosses x 256 at about y 256. Rounding
            // may place it on either row.
            Assert.Equal(255, Math.Max(last(256, 256), last(256, 255)));
        }
        finally
        {
            // Restores dataPath and removes the temporary folder even when an assertion fails.
            Application.dataPath = dataPath;
            Directory.Delete(dir, true);
        }
    }
}
