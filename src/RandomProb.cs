/*
 * Weighted random choice: each added value takes the range [start, end) of a running weight total,
 * and GetRandomValue returns the value whose range holds a random point within that total.
 */
using UnityEngine;
using System.Collections.Generic;


public class RandomProbInfo
{
	public float m_start;
	public float m_end;
	public float m_weight;
	public string m_value = string.Empty;
	
	public RandomProbInfo()
	{
	}
}
public class RandomProb
{
	List<RandomProbInfo> m_values = new List<RandomProbInfo>();
	float m_maximum = 0.0f;
	
	public RandomProb()
	{
	}
	
	public void AddValue(string value, float prob)
	{
		RandomProbInfo addValue = new RandomProbInfo();
		addValue.m_value = value;
		addValue.m_weight = prob;
		addValue.m_start = m_maximum;
		addValue.m_end = addValue.m_start + prob;
		m_maximum = addValue.m_end;
		
		m_values.Add(addValue);
	}
	
	public string GetRandomValue()
	{
		// Example: weights 30 and 70 give [0,30) and [30,100), so a draw of 0.42 becomes 42 and
		// picks the second value. With nothing added, it returns the empty string.
		float randomNumber = Random.Range(0, 1.0f) * m_maximum;
		
		for (int i = 0; i < m_values.Count; ++i)
		{
			if (randomNumber >= m_values[i].m_start && randomNumber < m_values[i].m_end)
			{
				return(m_values[i].m_value);
			}
		}
		
		return(string.Empty);
	}
}
