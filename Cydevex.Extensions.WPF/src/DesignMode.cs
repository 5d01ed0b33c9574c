/*
 * Reports whether code runs inside a WPF designer by reading the default value of
 * DesignerProperties.IsInDesignModeProperty as registered for DependencyObject. The lookup runs
 * once, on first use, and its result is cached.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Cydevex.Extensions.WPF;

public static class DesignMode
{
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool IsInDesignMode()
    {
        if (LazyInDesignMode.Value)
        {
            return true;
        }

        return false;
    }

    private static bool IsInDesignModeFactory()
    {
        return (bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue;
    }

    private static readonly Lazy<bool> LazyInDesignMode = new(IsInDesignModeFactory);
}
