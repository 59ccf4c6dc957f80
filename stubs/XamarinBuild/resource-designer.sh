#!/usr/bin/env bash
# Replaces Xamarin.Android's resource build step (Xamarin.Android.Build.Tasks is not served here): Debian's aapt
# makes R.java from the app's manifest and resources, against Android's framework resources (Debian's
# android-framework-res); R's classes and ids become the C# class Resource (Resource.designer.cs) as Xamarin writes
# it: one nested class a resource type (drawable: Resource.Drawable), one constant an id, aapt's values kept.
# Usage: resource-designer.sh MANIFEST RESOURCES_DIR NAMESPACE OUTPUT
set -e
manifest=$1 resources=$2 namespace=$3 output=$4
gen=$(mktemp -d)
trap 'rm -rf "$gen"' EXIT
# aapt reads the resource folders only (as Xamarin's build, from a copy without Resource.designer.cs).
mkdir "$gen/res"
cp -r "$resources"/*/ "$gen/res/"
aapt package -f -m -J "$gen" -M "$manifest" -S "$gen/res" -I /usr/share/android-framework-res/framework-res.apk
{
  printf '// Generated from %s and %s by aapt (R.java); do not edit.\n' \
    "$(basename "$(dirname "$manifest")")/$(basename "$manifest")" "$(basename "$resources")/"
  printf 'namespace %s\n{\n    public partial class Resource\n    {\n' "$namespace"
  sed -n -e 's/^    public static final class attr {$/        public partial class Attribute\n        {/p;t' \
         -e 's/^    public static final class \(.*\) {$/        public partial class \u\1\n        {/p;t' \
         -e 's/^        public static final int \([A-Za-z0-9_]*\)=\(0x[0-9a-f]*\);$/            public const int \1 = \2;/p;t' \
         -e 's/^    }$/        }/p' "$(find "$gen" -name R.java)"
  printf '    }\n}\n'
} > "$output"
