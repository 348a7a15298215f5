/*
 * Spatial index of bullet slot numbers over the square from -1 to 2 on both axes, which holds the
 * 0-1 play space with a margin. Leaves hold up to SIZE indices and split into four quadrants when
 * full, until a node is narrower than minSize; past that point leaves just grow. remove and move
 * must get the point under which a bullet is currently filed, while find and splitting read
 * current centres from the Bullets store. Emptied nodes and child arrays go to static free lists
 * that every tree shares.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class QuadTree
{
    private const int SIZE = 5;
    private const float minSize = 0.03f;

    private Bullets b;

    private class Node
    {
        //Node location data
        public int[] liefs;

        public int nliefs;
        private Node next;
        public float xmin, xmax, ymin, ymax, xc, yc;
        private Node[] childs;

        /// <summary>
        /// Number of indices in this subtree, kept current on add and recomputed on split and
        /// remove.
        /// </summary>
        public int Count;

        public Node(float xmin, float xmax, float ymin, float ymax)
        {
            confNode(xmin, xmax, ymin, ymax);
        }

        /// <summary>
        /// Head of a free list of nodes chained through next.
        /// </summary>
        static Node garbageRoot;

        static void garbage(Node n)
        {
            n.next = garbageRoot;
            garbageRoot = n;
        }

        public int Depth
        {
            get
            {
                if (next == null) { return 0; }
                return 1 + next.Depth;
            }
        }
        static Node newNode(float xmin, float xmax, float ymin, float ymax)
        {
            if (garbageRoot == null)
            {
                return new Node(xmin, xmax, ymin, ymax);
            }
            else
            {
                Node r = garbageRoot;
                garbageRoot = garbageRoot.next;
                r.next = null;
                r.confNode(xmin, xmax, ymin, ymax);
                return r;
            }
        }

        static Stack<Node[]> snodes;

        static Node[] newnodes()
        {
            if (snodes == null || snodes.Count == 0)
                return new Node[4];
            else return snodes.Pop();
        }

        static void garbage(Node[] n)
        {
            if (snodes == null) snodes = new Stack<Node[]>();
            snodes.Push(n);
        }

        public void confNode(float xmin, float xmax, float ymin, float ymax)
        {
            this.xmin = xmin;
            this.xmax = xmax;
            this.ymin = ymin;
            this.ymax = ymax;
            xc = (xmin + xmax) / 2;
            yc = (ymin + ymax) / 2;
        }
        //		 	1	|	3
        //		---------|----
        //			0	|	2

        int computeCount()
        {
            int res = nliefs;
            if (childs != null)
                foreach (Node c in childs) if (c != null) res += c.Count;
            return res;
        }
        int index(Vector2 p)
        {
            // Quadrant bits: x at or right of the centre sets 2, and y at or above it sets 1. With
            // centre (0.5,0.5), the point (0.7,0.2) maps to 2, matching the diagram.
            return (p.x < xc ? 0 : 2) | (p.y < yc ? 0 : 1);
        }
        Node child(int i)
        {
            if (childs[i] == null)
            {
                switch (i)
                {
                    case 0:
                        childs[0] = newNode(xmin, xc, ymin, yc);
                        break;
                    case 1:
                        childs[1] = newNode(xmin, xc, yc, ymax);
                        break;
                    case 2:
                        childs[2] = newNode(xc, xmax, ymin, yc);
                        break;
                    case 3:
                        childs[3] = newNode(xc, xmax, yc, ymax);
                        break;
                }
            }
            return childs[i];
        }

        public void add(int i, Vector2 p, Bullets b)
        {
            if (childs == null)
            {
                if (liefs == null)
                {
                    liefs = new int[SIZE];
                    nliefs = 1;
                    liefs[0] = i;
                }
                else if (nliefs == liefs.Length)
                {
                    // The root width of 3 halves to 1.5, 0.75 and so on down to 0.046875, then
                    // 0.0234375. Only that last depth, below 0.03, stops splitting and doubles the
                    // leaf array instead.
                    if (xmax - xmin < minSize)
                    {
                        int[] nl = new int[liefs.Length * 2];
                        for (int j = 0; j < nliefs; j++)
                            nl[j] = liefs[j];
                        liefs = nl;
                        liefs[nliefs] = i;
                        nliefs++;
                    }
                    else
                    {
                        // Existing indices are re-filed by their current centres from the Bullets
                        // store, then the new one by p. Count is recomputed and the method returns
                        // before the final increment, so the new index is not counted twice.
                        childs = newnodes();
                        for (int j = 0; j < nliefs; j++)
                            add(liefs[j], b.bullets[liefs[j]].center, b);
                        add(i, p, b);
                        // The old leaf array is kept for when the node becomes a leaf again.
                        nliefs = 0;
                        Count = computeCount();
                        return;
                    }
                }
                else
                {
                    liefs[nliefs] = i;
                    nliefs++;
                }
            }
            else
            {
                child(index(p)).add(i, p, b);

            }
            Count++;
        }
        public void remove(int i, Vector2 p)
        {
            if (childs == null)
            {
                for (int j = 0; j < nliefs; j++)
                {
                    if (liefs[j] == i)
                    {
                        // Swap-with-last removal, so leaf order is not kept.
                        liefs[j] = liefs[nliefs - 1];
                        nliefs--;
                        Count = nliefs;
                        return;
                    }
                }
                Debug.LogError("Removing failed. " + i + " " + p);
            }
            else
            {
                int ind = index(p);
                if (childs[ind] != null)
                {
                    childs[ind].remove(i, p);
                    // A child that became an empty leaf is recycled. When all four are gone, the
                    // child array is recycled too and this node becomes a leaf again.
                    if (childs[ind].nliefs == 0 && childs[ind].childs == null)
                    {
                        garbage(childs[ind]);
                        childs[ind] = null;
                    }
                }
                else
                {
                    Debug.LogError("Removing failed. " + i + " " + p);
                }
                Count = computeCount();
                if (childs[0] == null && childs[1] == null && childs[2] == null && childs[3] == null)
                {
                    garbage(childs);
                    childs = null;
                }
            }

        }
        public void move(int i, Vector2 from, Vector2 to, Bullets b)
        {
            // Inside a leaf nothing changes, since a leaf stores only indices. A parent whose
            // quadrant changes re-files the index through remove and add instead.
            if (childs == null) { return; }
            int fromind = index(from);
            int toind = index(to);
            if (childs[fromind] == null)
            {
                Debug.LogError("you can't move an unknown bullet" + i + " " + from);
                return;
            }
            if (fromind == toind)
            {
                childs[fromind].move(i, from, to, b);
            }
            else
            {
                // remove may collapse this node's children; add then files the index again
                // starting from this node.
                remove(i, from);
                add(i, to, b);
            }
        }
        public void find(Rect r, Bullets b, int[] o, out int n, int n0)
        {
            n = n0;
            // Subtrees whose bounds miss the rectangle are skipped. Leaves then test each stored
            // centre with Rect.Contains, which includes the lower edges and excludes the upper
            // ones.
            if (r.xMax < xmin || r.xMin >= xmax || r.yMax < ymin || r.yMin >= ymax) { return; }
            if (childs == null)
            {
                for (int i = 0; i < nliefs; i++)
                {
                    if (r.Contains(b.bullets[liefs[i]].center))
                    {
                        // o must have room for every match; n carries the running count through
                        // the recursion, starting from n0.
                        o[n++] = liefs[i];
                    }
                }
            }
            else for (int i = 0; i < childs.Length; i++)
                {
                    if (childs[i] == null) { continue; }
                    childs[i].find(r, b, o, out n, n);
                }
        }
    }
    private Node node0;

    public QuadTree(Bullets b)
    {
        this.b = b;
        node0 = new Node(-1, 2, -1, 2);
    }

    public int Count
    {
        get
        {
            return node0 == null ? 0 : node0.Count;
        }
    }
    public void add(int i, Vector2 p)
    {
        node0.add(i, p, b);
    }

    public void remove(int i, Vector2 p)
    {
        node0.remove(i, p);
    }

    public void move(int i, Vector2 from, Vector2 to)
    {
        node0.move(i, from, to, b);
    }
    public void find(Rect r, int[] o, out int n)
    {
        // Results start at index 0 of o, in tree-walk order, so callers sort them when order
        // matters.
        node0.find(r, b, o, out n, 0);
    }
}
