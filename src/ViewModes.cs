/*
 * Static integer constants numbered one to seven, plus 99 named Unlimited.
 */
using System;

internal sealed class ViewModes
{
	public static int Single = 1;

	public static int Double = 2;

	public static int Triple = 3;

	public static int Quad = 4;

	public static int Quint = 5;

	public static int Sext = 6;

	public static int Septem = 7;

	public static int Unlimited = 99;
}
