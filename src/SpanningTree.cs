/*
 * Depth-first spanning tree over any GraphNode. All recursive constructors share one visited list,
 * so each reachable node appears once. An optional evaluator filters neighbours, and a rejected
 * node is not marked visited, so it can still be reached along another branch. ToString prints the
 * tree with tab indentation by depth.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpanningTree<MainType> where MainType : GraphNode<MainType> {
	public MainType data;
	public SpanningTree<MainType> parent;
	public List<SpanningTree<MainType>> children;

	public delegate bool AddToTreeEvaluator(MainType node);
	
	public SpanningTree(MainType node) : this (node, new List<MainType>(), null, null) { }
	public SpanningTree(MainType node, AddToTreeEvaluator eval) : this (node, new List<MainType>(), null, eval) { }

	private SpanningTree(MainType node, List<MainType> visited, SpanningTree<MainType> parnt, AddToTreeEvaluator eval) {
		children = new List<SpanningTree<MainType>>();
		parent = parnt;
		data = node;
		// Marking before recursing stops cycles from looping back; the recursion depth can reach
		// the node count.
		visited.Add(node);
		foreach(MainType connectedNode in node.connections) {
			if(!visited.Contains(connectedNode)) {
				if(eval == null || eval(connectedNode))
					children.Add(new SpanningTree<MainType>(connectedNode, visited, this, eval));
			}
		}
	}
	public override string ToString() {
		return ToString(0);
	}
	private string ToString(int indent) {
		string s = "";
		for(int i = 0; i < indent;i ++) {
			s += "\t";
		}
		s += data.ToString() + "\n";
		foreach(SpanningTree<MainType> tree in children)
			s += tree.ToString(indent + 1);
		return s;
	}
}

internal class SpanningTree {
}
