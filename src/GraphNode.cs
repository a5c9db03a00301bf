/*
 * A generic graph node whose connections list holds values of its type parameter.
 */
using UnityEngine;
using System.Collections.Generic;

public interface GraphNode<MainType> {
	List<MainType> connections { get; }
}
