<?xml version="1.0" encoding="utf-8"?>
<!-- Stand-in for the web site's App/MyHome.xsl: a plain stylesheet of App/MyHome.ashx (HomePagesData.cs) with the program's <local> part. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
	<xsl:output method="html"/>
	<xsl:template match="/root">
		<html><body>
			<p>Signed in as <xsl:value-of select="local/user/@nickname"/></p>
			<h1>Home of <xsl:value-of select="user/@nickname"/></h1>
			<p><xsl:value-of select="local/groups/@value"/> groups, <xsl:value-of select="local/shares/@total"/> shared files</p>
			<ul><xsl:apply-templates select="groups/group"/></ul>
		</body></html>
	</xsl:template>
	<xsl:template match="group">
		<li><xsl:value-of select="@name"/> (<xsl:value-of select="@members"/> members) <xsl:value-of select="@description"/></li>
	</xsl:template>
	<xsl:template match="member|user">
		<li><xsl:value-of select="@nickname"/><xsl:text> </xsl:text><xsl:value-of select="@quote"/></li>
	</xsl:template>
	<xsl:template match="file">
		<li><xsl:value-of select="@name"/></li>
	</xsl:template>
</xsl:stylesheet>
