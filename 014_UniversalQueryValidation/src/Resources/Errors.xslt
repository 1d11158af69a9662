<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" indent="yes"/>
  <xsl:param name="fileName"/>
  <xsl:param name="title"/>
  <xsl:key name="section" match="MsgItem" use="@section"/>
  <xsl:template match="/Errors">
    <html>
      <head>
        <title><xsl:value-of select="$title"/></title>
      </head>
      <body>
        <h2><xsl:value-of select="$title"/></h2>
        <p>Файл: <b><xsl:value-of select="$fileName"/></b></p>
        <xsl:choose>
          <xsl:when test="MsgItem">
            <table border="1" cellspacing="0" cellpadding="4">
              <tr><th>Уровень</th><th>Сообщение</th></tr>
              <xsl:for-each select="MsgItem[generate-id() = generate-id(key('section', @section)[1])]">
                <tr><th colspan="2" align="left"><xsl:value-of select="@section"/></th></tr>
                <xsl:for-each select="key('section', @section)">
                  <tr><td><xsl:value-of select="@level"/></td><td><xsl:value-of select="."/></td></tr>
                </xsl:for-each>
              </xsl:for-each>
            </table>
          </xsl:when>
          <xsl:otherwise>
            <p>Ошибок не найдено.</p>
          </xsl:otherwise>
        </xsl:choose>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
