/*
 * An integer grid coordinate with a quarter-turn rotation.
 */
using System;
using UnityEngine;

public struct IntPoint 
{
	public int X;

	public int Y;

	public IntPoint(int x, int y)
	{
        X = x;
        Y = y;
	}

    public IntPoint Rotate()
    {
        // For example, (1, 2) becomes (2, -1).
        return new IntPoint(Y, -X);
    }

	public override string ToString()
	{
		return String.Format("({0}, {1})", X, Y);
	}
}
