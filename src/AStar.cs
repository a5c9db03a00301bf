using System.Collections.Generic;

/// <summary>
/// Orders nodes by ascending f score. It reads the shared dictionary at compare time, so every node
/// being sorted must already have an f_score entry. A null node compares equal to anything.
/// </summary>
internal class OpenSorter : IComparer<AStarNode>
{
	private Dictionary<AStarNode, float> f_score;
	
    public OpenSorter (Dictionary<AStarNode, float> f) { f_score = f; }

    public int Compare(AStarNode x, AStarNode y)
	{
        return x != null && y != null ? f_score[x].CompareTo(f_score[y]) : 0;
    }
}

/// <summary>
/// A* can be used to calculate the shortest path in a graph
/// AStarNodes are part of a graph, and must have properties of
/// * connectedness - each node should be connected to one or more other nodes - hence the neighbor list
/// * distance - each edge linking the nodes has a distance - hence the traveller class passed in
/// * proximity - position is an important ingredient in the AStar - this is returned by the EstimatedDistanceTo(AStarNode) method
/// </summary>
public class AStar
{
	private List<AStarNode> closed;
	private List<AStarNode> open;
	private Dictionary<AStarNode, AStarNode> came_from;
	private Dictionary<AStarNode, float> g_score;
	private Dictionary<AStarNode, float> h_score;
	private Dictionary<AStarNode, float> f_score;
	
    public AStar()
    {
		closed = new List<AStarNode>();
		open = new List<AStarNode>();
		came_from = new Dictionary<AStarNode, AStarNode>();
		g_score = new Dictionary<AStarNode, float>();
		h_score = new Dictionary<AStarNode, float>();
		f_score = new Dictionary<AStarNode, float>();
    }

	// basically a little wrapper for the main algorithm
    public List<AStarNode> GetPath(AStarNode start, AStarNode goal, AStarTraveller traveller )
    {
        // A null start or goal returns null, the same result as an unreachable goal.
        if (start == null || goal == null)
		{
            return null;
		}

		// All state is cleared here, so one instance can be reused for many searches but cannot
		// run two at once.
		closed.Clear();
		open.Clear();
		
		open.Add(start);
		
		came_from.Clear();
		g_score.Clear();
		h_score.Clear();
		f_score.Clear();
		
		g_score.Add(start, 0);                        // Cost from start along best known path.
		h_score.Add(start,start.EstimatedDistanceTo(goal));		// estimated distance to goal
		f_score.Add(start,h_score[start]);					// combined - estimated cost record
		
		OpenSorter comparer = new OpenSorter(f_score);

		AStarNode current;
		AStarNode came_from_node = null;
		
		while (open.Count > 0)
		{
			// The list is sorted by f at the end of every pass, so index 0 is the lowest estimated
			// total cost.
			current = open[0];		// cheapest is first in the open list
			// The goal is tested when it is taken from the list, not when it is found, so a
			// cheaper route found later can still replace it.
			if ( current == goal ) return ReconstructPath(new List<AStarNode>(), came_from, goal);

			open.Remove(current);
			closed.Add(current);

			// Start has no came_from entry, so looking it up would throw.
			if ( current != start )
			{
				came_from_node=came_from[current];
			}

			float tentative_g_score;
			bool tentative_is_better;
			
			foreach (AStarNode node in current.neighbours)
			{
				// Skips the node we just came from and any node already expanded.
				if ( came_from_node == node || closed.Contains(node) ) continue;
					
				if ( !current.CanMoveTo(node,traveller) ) continue;
				
				// The edge cost is also given the node current was reached from. This is null
				// while expanding start.
				tentative_g_score = g_score[current] + current.DistanceTo(node,came_from_node,traveller);

				tentative_is_better = true;		// this will always be the case on first discovery			
				// A newly found node always takes this route. A node already in the list only
				// takes it when it is strictly cheaper, so ties keep the first route.
				if (!open.Contains(node))
				{
					open.Add(node);
				}
				else if (tentative_g_score >= g_score[node])
				{
					tentative_is_better = false;
				}

				if (tentative_is_better == true)
				{
					came_from[node] = current;
					g_score[node] = tentative_g_score;
					h_score[node] = node.EstimatedDistanceTo(goal);
					f_score[node] = g_score[node] + h_score[node];
				}
			} 
			
			open.Sort(comparer);
		}

        return null;
    }
	
    // Used to reconstruct the path once the goal is found.  Uses recursion.
    public static List<AStarNode> ReconstructPath(List<AStarNode> path, Dictionary<AStarNode, AStarNode> came_from, AStarNode current_node)
	{
        // Recursion depth equals path length. Example: came_from {B:A, C:B} with goal C gives [A,
        // B, C].
        if (came_from.ContainsKey(current_node))
        {
            ReconstructPath(path, came_from, came_from[current_node]);
        }
        path.Add(current_node);
        return path;
    }
}
