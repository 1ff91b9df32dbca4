/*
 * A small xorshift pseudo-random generator whose state is one 32-bit int, using shifts of 21, 3
 * and 4. Seeding runs 256 steps before use. nextDouble maps the whole int range linearly onto 0 to
 * 1, including both ends.
 */
using System;


public class XorShift
{
	int current;

	public XorShift()
	{
		System.Random random = new System.Random();
		Seed(random.Next());
	}

	public XorShift(int seed)
	{
		Seed(seed);
	}

	public void Seed(int seed)
	{
		this.current = seed;
		for (int i = 0; i < 256; i++)
		{
			next();
		}
	}

	public int next()
	{
		current ^= current << 21; // a  
		// The cast to uint makes this a logical right shift, so zeros shift in instead of copies
		// of the sign bit.
		current ^= (int)((uint)current >> 3);  // b  
		current ^= current << 4;  // c  
		return current;
	}

	public double nextDouble()
	{
		return (((double)next()) - ((double)Int32.MinValue)) / (((double)Int32.MaxValue) - ((double)Int32.MinValue));
	}
}
