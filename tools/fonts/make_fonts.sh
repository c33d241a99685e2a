#!/bin/sh
# Builds Content/SmallFont.xnb and Content/LargeFont.xnb from the .spritefont files beside this script with
# dotnet-mgcb 3.8.3 (the local tool in .config/dotnet-tools.json); needs Debian's fonts-dejavu-core.
# Run: sh tools/fonts/make_fonts.sh
set -e
cd "$(dirname "$0")/../.."
dotnet tool restore
DOTNET_ROLL_FORWARD=Major dotnet mgcb /platform:DesktopGL /outputDir:"$PWD/Content" /intermediateDir:"${TMPDIR:-/tmp}/mgcb-fonts" \
    /workingDir:"$PWD/tools/fonts" /importer:FontDescriptionImporter /processor:FontDescriptionProcessor /processorParam:PremultiplyAlpha=False \
    /build:SmallFont.spritefont /build:LargeFont.spritefont
