/*
 * An EventArgs subclass that carries no data; the constructor ignores its source argument.
 */
using System;

namespace DrataNia
{
public class ConfigChangeEvent : EventArgs
{
	public ConfigChangeEvent(Object eventSource)
	{
	}

}

}
